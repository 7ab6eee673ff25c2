/*
 * Writes plugin messages to the Unity console by log type, but only in the editor, only for
 * non-null messages and only when plugin logs aren't disabled in settings.
 */
using UnityEngine;

public class ISN_Logger : ISN_Singleton<ISN_Logger> {

    public ISN_Logger() { }



	void Awake() {
		// Keeps the logger object alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}


	public void Create() { }

    public static void Log(object message, LogType logType = LogType.Log) {


		// Instance is read on every call, even when the message is null or logging is off.
		ISN_Logger.Instance.Create();

        if (message != null) {
            if (!IOSNativeSettings.Instance.DisablePluginLogs)
            {
                if (Application.isEditor)
                {
                    ISNEditorLog(logType, message);
                }
			}
        }
    }

    private static void ISNEditorLog(LogType logType, object message) {
        
        switch (logType) {
            case LogType.Error:
                Debug.LogError(message);
			break;
	            case LogType.Warning:
                Debug.LogWarning(message);
			break;
	            case LogType.Assert:
	            // Assert has no case of its own and is written as an ordinary log.
	            case LogType.Log:
	            default:
                Debug.Log(message);
			break;	
			case LogType.Exception:
                   // The cast throws unless the message is a System.Exception.
                   Debug.LogException((System.Exception)message);
			break;
        }


	}
}
