// Stand-in for Stylet's IMessageBoxViewModel and MessageBoxViewModel (Stylet is not served here).
// The host registers the pair in its container; nothing in the project shows a message box through
// them, so they carry no members.
namespace Stylet;

public interface IMessageBoxViewModel
{
}

public class MessageBoxViewModel : Screen, IMessageBoxViewModel
{
}
