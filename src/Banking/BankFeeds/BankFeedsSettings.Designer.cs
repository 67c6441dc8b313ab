namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class BankFeedsSettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static BankFeedsSettings defaultInstance = ((BankFeedsSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new BankFeedsSettings())));
        
        public static BankFeedsSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://my.vendor.example/pages/bankfeedsAdministrationRedirector.aspx?SerialNumber={0}&" +
            "CdfId={1}&Action={2}")]
        public string ManageBankFeedsUrl {
            get {
                return ((string)(this["ManageBankFeedsUrl"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://vendor-au.example/arl/prodlinks/ingrace?serialnumber={0}&Cdfid={1}")]
        public string UpdateSubsciption_AU {
            get {
                return ((string)(this["UpdateSubsciption_AU"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://vendor-au.example/arl/prodlinks/expired?serialnumber={0}&Cdfid={1}")]
        public string PurchaseNewSubscription_AU {
            get {
                return ((string)(this["PurchaseNewSubscription_AU"]));
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://vendor-nz.example/arl/prodlinks/expired?serialnumber={0}&Cdfid={1}")]
        public string PurchaseNewSubscription_NZ {
            get {
                return ((string)(this["PurchaseNewSubscription_NZ"]));
            }
            set {
                this["PurchaseNewSubscription_NZ"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://vendor-nz.example/arl/prodlinks/ingrace?serialnumber={0}&Cdfid={1}")]
        public string UpdateSubsciption_NZ {
            get {
                return ((string)(this["UpdateSubsciption_NZ"]));
            }
            set {
                this["UpdateSubsciption_NZ"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://vendor-au.example/support/accountrightlive/bankfeeds")]
        public string BankFeedSupport_AU {
            get {
                return ((string)(this["BankFeedSupport_AU"]));
            }
            set {
                this["BankFeedSupport_AU"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://vendor-nz.example/support/accountrightlive/bankfeeds")]
        public string BankFeedSupport_NZ {
            get {
                return ((string)(this["BankFeedSupport_NZ"]));
            }
            set {
                this["BankFeedSupport_NZ"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.vendor.example/au/support/contact-us")]
        public string VALNEVIKSupport_AU {
            get {
                return ((string)(this["VALNEVIKSupport_AU"]));
            }
            set {
                this["VALNEVIKSupport_AU"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.vendor.example/nz/support/contact-us")]
        public string VALNEVIKSupport_NZ {
            get {
                return ((string)(this["VALNEVIKSupport_NZ"]));
            }
            set {
                this["VALNEVIKSupport_NZ"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.vendor.example/au/support/business/product-account/working-online/put" +
            "-your-company-file-online")]
        public string PutCompanyFileOnline_AU {
            get {
                return ((string)(this["PutCompanyFileOnline_AU"]));
            }
            set {
                this["PutCompanyFileOnline_AU"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.vendor.example/nz/support/business/product-account/working-online/put" +
            "-your-company-file-online")]
        public string PutCompanyFileOnline_NZ {
            get {
                return ((string)(this["PutCompanyFileOnline_NZ"]));
            }
            set {
                this["PutCompanyFileOnline_NZ"] = value;
            }
        }
    }
}
