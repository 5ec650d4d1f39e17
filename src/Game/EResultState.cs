/*
 * Ways a game run ends: Dead, Quit or Finish, numbered 0 to 2.
 */
namespace Game
{
	public enum EResultState
	{
		Dead,
		Quit,
		Finish
	}
}
