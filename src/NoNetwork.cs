using UnityEngine;

/// NoNetwork handles the rest of the networking in No.
public class NoNetwork : MonoBehaviour
{
    /// Holds the instance to the network behavior.
    public static NoNetwork sInstance = null;

    /// This event is fired when ever you start the client. 
    public event OnString HandleStartClient;
    public delegate void OnString(string inString);
    public void FireStartClient(string inGameType)
    {
        if (HandleStartClient != null)
            HandleStartClient(inGameType);
    }

    /// This event is fired when ever you start the server. 
    public event OnStartServer HandleStartServer;
    /// <summary>
    /// In FireStartServer the third value is named inPlayerCount, and it is passed on as
    /// inConnections.
    /// </summary>
    public delegate void OnStartServer(
        string inGameType,
        string inGameName,
        int inConnections,
        int inPortNumber);
    public void FireStartServer(string inGameType,
        string inGameName,
        int inPlayerCount,
        int inPortNumber)
    {
        if (HandleStartServer != null)
            HandleStartServer(inGameType, inGameName, inPlayerCount, inPortNumber);
    }

    /// This event is fired when ever the server has started. 
    public event OnAction HandleServerStarted;
    public delegate void OnAction();
    public void FireServerStarted()
    {
        if (HandleServerStarted != null)
            HandleServerStarted();
    }

    /// This event is fired when ever a client has connected. 
    public event OnAction HandleClientConnected;
    public void FireClientConnected()
    {
        if (HandleClientConnected != null)
            HandleClientConnected();
    }

    // Use this for initialization
    void Awake()
    {
        if (sInstance != null)
        {
            // A duplicate is destroyed at once, so its Awake never overwrites sInstance.
            DestroyImmediate(gameObject);
            return;
        }

        sInstance = this;
        DontDestroyOnLoad(gameObject);
    }
}
