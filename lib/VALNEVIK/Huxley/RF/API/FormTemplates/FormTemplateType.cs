namespace VALNEVIK.Huxley.RF.API.FormTemplates
{
    /// <summary>The paper layout a form template prints on.</summary>
    public enum FormTemplateType
    {
        Plain,
        LaserA4ChequeWith3Remittances,
        NotSet,
        Attachment,
        DotNetReport,
        NoStub,
        CommonLayout,
        StandardInvoice,
        PaySlip,
        Cheque,
        Global
    }
}
