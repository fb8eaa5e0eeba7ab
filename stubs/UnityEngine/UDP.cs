// Stand-in for the two UnityEngine.UDP (Unity Distribution Portal) types that Splash names; the
// game never initialises UDP, so they only have to exist.
namespace UnityEngine.UDP
{
    public class UserInfo { }

    public interface IInitListener
    {
        void OnInitialized(UserInfo userInfo);
        void OnInitializeFailed(string message);
    }
}
