// Stand-in for the SmartFoxServer 2X client's users (Sfs2X.Entities): a logged-in user's name.
namespace Sfs2X.Entities
{
	public interface User
	{
		string Name { get; }
	}

	public class SFSUser : User
	{
		public SFSUser(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
