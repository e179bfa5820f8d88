// Stands in for the Unity engine's UNET NetworkManager (UnityEngine.Networking): only the scene's
// singleton and its address. Nothing connects anywhere.
namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        /// <summary>The scene's NetworkManager, set when it wakes; null while there is none.</summary>
        public static NetworkManager singleton;

        [SerializeField] string m_NetworkAddress = "localhost";

        /// <summary>The address of the server to connect to.</summary>
        public string networkAddress { get { return m_NetworkAddress; } set { m_NetworkAddress = value; } }

        void Awake()
        {
            if (singleton == null) singleton = this;
        }

        void OnDestroy()
        {
            if (singleton == this) singleton = null;
        }
    }
}
