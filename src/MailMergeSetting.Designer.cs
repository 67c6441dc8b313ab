namespace VALNEVIK.Huxley.UI.Controllers {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class MailMergeSetting : global::System.Configuration.ApplicationSettingsBase {
        
        private static MailMergeSetting defaultInstance = ((MailMergeSetting)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new MailMergeSetting())));
        
        public static MailMergeSetting Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Letters")]
        public string LettersFolder {
            get {
                return ((string)(this["LettersFolder"]));
            }
            set {
                this["LettersFolder"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Super Choice Form.dot")]
        public string SuperchoiceFormTemplate {
            get {
                return ((string)(this["SuperchoiceFormTemplate"]));
            }
            set {
                this["SuperchoiceFormTemplate"] = value;
            }
        }
    }
}
