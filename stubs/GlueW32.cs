// Stand-in for the maker's GlueW32.Internet library. Autodial drives a dial-up device, which is
// not rebuilt here: this records the mode asked for and dials nothing.
namespace GlueW32.Internet
{
	public class Autodial
	{
		public static readonly Autodial Default = new Autodial();

		public bool CountOnly;

		public void UseCountOnly()
		{
			CountOnly = true;
		}
	}
}
