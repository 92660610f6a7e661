/*
 * Moves the player's CharacterController each frame from the last input vector and turns the first
 * child model toward the input direction. OnMove is the Input System callback that stores that
 * vector. canMove, toggled by animation events, gates horizontal movement.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace _GARTADOR.Players
{
    public class PlayerLocomotion : MonoBehaviour
    {
        public float walkSpeed = 10f;
        public Vector3 moveDirection;

        private Player player;
        private Vector2 moveValue;
        private Animator animator;
        private Transform charTransform;

        public bool canMove;

        void Start()
        {
            player = GetComponent<Player>();
            animator = GetComponentInChildren<Animator>();
            charTransform = player.transform.GetChild(0);
        }

        // Update is called once per frame
        void Update()
        {
            // canMove false multiplies horizontal motion by zero while gravity still applies.
            Vector2 moveSpeed = moveValue * walkSpeed * Time.deltaTime  * (canMove ? 1 : 0);

            Vector3 move = new Vector3(moveSpeed.x, 0f, moveSpeed.y);
            // A fixed downward step each frame keeps the controller pressed to the ground; it is
            // not accumulated, so there is no falling acceleration.
            move.y = -9.81f * Time.deltaTime;
            
            player.characterController.Move(move);
            // The animator gets the raw input magnitude, so walk animation plays even while
            // frozen.
            animator.SetFloat("MoveSpeed", moveValue.magnitude);
            
            moveDirection = new Vector3(moveValue.x, 0, moveValue.y);
            // The 0.1 threshold keeps the facing unchanged for tiny stick input and avoids
            // LookRotation on a near-zero vector.
            if (moveDirection.magnitude > 0.1f) {
                player.transform.GetChild(0).rotation = Quaternion.LookRotation(moveDirection, Vector3.up);
            }
        }

        public void OnMove(InputValue value)
        {
            moveValue = value.Get<Vector2>();
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, transform.position + (moveDirection * 3));
        }
    }
}
