// Stand-in for the SmartFoxServer 2X client's requests (Sfs2X.Requests): a login to a zone and a
// command to the zone extension, each handed to the game server stand-in when sent.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public interface IRequest { }

	public abstract class BaseRequest : IRequest
	{
		internal abstract void Execute(SmartFox sfs);
	}

	public class LoginRequest : BaseRequest
	{
		readonly string mUserName, mPassword, mZoneName;

		public LoginRequest(string userName, string password, string zoneName)
		{
			mUserName = userName;
			mPassword = password;
			mZoneName = zoneName;
		}

		internal override void Execute(SmartFox sfs)
		{
			GameServer.Server.Login(sfs, mUserName, mPassword, mZoneName);
		}
	}

	public class ExtensionRequest : BaseRequest
	{
		readonly string mCmd;
		readonly ISFSObject mParams;

		public ExtensionRequest(string extCmd, ISFSObject parameters)
		{
			mCmd = extCmd;
			mParams = parameters;
		}

		internal override void Execute(SmartFox sfs)
		{
			GameServer.Server.Extension(sfs, mCmd, mParams);
		}
	}
}
