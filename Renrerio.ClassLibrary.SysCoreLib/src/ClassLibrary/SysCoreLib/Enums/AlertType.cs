/*
 * The four severities an Alert carries in its Type property.
 */
namespace Renrerio.ClassLibrary.SysCoreLib.Enums
{
    public enum AlertType
    {
        Info,
        Success,
        Warning,
        Error
    }
}
