// Stand-in for the NAVER Cafe SDK's GLink plug-in (IGLink, GLinkAndroid; src/GLink.cs makes the
// instance): the community page is not opened on this device; it holds the settings given to it.
public interface IGLink
{
	void executeHome();

	void setShowWidgetWhenUnloadSDK(bool use);

	void syncGameUserId(string gameUserId);
}

public class GLinkAndroid : IGLink
{
	private bool _showWidgetWhenUnloadSDK;
	private string _gameUserId;

	public void executeHome()
	{
	}

	public void setShowWidgetWhenUnloadSDK(bool use)
	{
		_showWidgetWhenUnloadSDK = use;
	}

	public void syncGameUserId(string gameUserId)
	{
		_gameUserId = gameUserId;
	}
}
