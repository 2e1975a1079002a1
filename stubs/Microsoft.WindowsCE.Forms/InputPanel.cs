// Stand-in for Microsoft.WindowsCE.Forms, a .NET Compact Framework assembly that no registry
// serves. The program only creates the soft input panel; a desktop has a real keyboard, so the
// panel does nothing here.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
	}
}
