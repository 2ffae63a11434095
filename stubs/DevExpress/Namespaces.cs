// Stand-in for DevExpress WinForms: namespaces that callers import but take no type from.
namespace DevExpress.Accessibility { internal static class NamespaceHolder { } }
namespace DevExpress.Data.Filtering { internal static class NamespaceHolder { } }
namespace DevExpress.XtraEditors.DXErrorProvider { internal static class NamespaceHolder { } }
namespace DevExpress.XtraEditors.Popup { internal static class NamespaceHolder { } }
namespace DevExpress.XtraGrid.Views.Layout { internal static class NamespaceHolder { } }
