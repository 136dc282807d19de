using System.Collections.Generic;

/// <summary>
/// A Twitter client: sign-in, status updates and API requests, each answering through its callback.
/// </summary>
public interface ITwitterManager {
    bool IsInitialized { get; }
    bool IsLoggedIn { get; }
    string LoggedInUsername { get; }

    void Initialize(System.Action<bool> onInitializeDone);
    void Close(System.Action<bool> onCloseDone);
    void LogIn(System.Action<bool> onLoginDone);
    void LogOut(System.Action<bool> onLogoutDone);
    void PostStatusUpdate(string status, System.Action<bool> onDone);
    void PostStatusUpdate(string status, string pathToImage, System.Action<bool> onDone);
    /// <summary>
    /// Unlike the other calls, this one answers with an object, not a bool, so the caller casts it
    /// to what it expects.
    /// </summary>
    void PerformAPIRequest(string methodType, string path, Dictionary<string, string> parameters, System.Action<object> onRequestDone);
}
