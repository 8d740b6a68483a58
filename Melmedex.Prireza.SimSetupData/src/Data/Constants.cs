/*
 * Declares an empty Constants class with no members or behaviour.
 */
namespace Melmedex.Prireza.SimSetupData.Data
{
	public class Constants
	{
	}
}
