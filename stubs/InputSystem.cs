// Stand-in for Unity's Input System: PlayerInputManager joins players from a prefab and reports
// joins and leaves to its own GameObject; PlayerInput delivers a pad's action as the message
// "On<Action>" with an InputValue. The pads themselves are host/'s typed commands.
namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        readonly object value;
        internal InputValue(object value) => this.value = value;
        public T Get<T>() => value is T t ? t : default;
    }

    public class PlayerInput : MonoBehaviour
    {
        /// <summary>The pad performs an action: Move (with a Vector2), Action, JoinGame, ...</summary>
        public void Perform(string action, object value = null) =>
            SendMessage("On" + action, new InputValue(value), SendMessageOptions.DontRequireReceiver);

        void OnDestroy()
        {
            if (PlayerInputManager.instance)
                PlayerInputManager.instance.SendMessage("OnPlayerLeft", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class PlayerInputManager : MonoBehaviour
    {
        public static PlayerInputManager instance { get; private set; }
        public GameObject playerPrefab;

        void Awake() => instance = this;

        public PlayerInput JoinPlayer()
        {
            var player = Instantiate(playerPrefab).GetComponent<PlayerInput>();
            SendMessage("OnPlayerJoined", player, SendMessageOptions.DontRequireReceiver);
            return player;
        }
    }
}
