using System.ComponentModel;

namespace Peltafen.Compliance.Data.Capture
{
    /// <summary>
    /// The business entity of an imported SWIFT message.
    /// </summary>
    [DisplayName("Mensajes SWIFT")]
    public class AppBaseSwiftMessage
    {
    }
}
