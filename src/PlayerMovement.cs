/*
 * Character movement run in Fusion's network tick. Update latches the jump button, and
 * FixedUpdateNetwork applies input, gravity and the jump through a CharacterController, then
 * clears the latch.
 */
using UnityEngine;
using Fusion;

public class PlayerMovement : NetworkBehaviour
{
    private Vector3 _velocity;
    private bool _jumpPressed;
    private CharacterController _controller;

    public float PlayerSpeed = 2f;
    public float JumpForce = 5f;
    public float GravityValue = -9.81f;

    private void Awake()
    {
        _controller = GetComponent<CharacterController>();
    }

    private void Update()
    {
        // GetButtonDown is true for only one render frame, so the press is latched until the next
        // tick consumes it.
        if (UnityEngine.Input.GetButtonDown("Jump"))
        {
            _jumpPressed = true;
        }
    }

    public override void FixedUpdateNetwork()
    {
        if (_controller.isGrounded)
        {
            // A small downward speed keeps the controller pressed to the ground. Example: when
            // grounded and jumping, y = -1 - 9.81*dt + 5, which is about 4 upward.
            _velocity = new Vector3(0, -1, 0);
        }

        Vector3 move = new Vector3(UnityEngine.Input.GetAxis("Horizontal"), 0, UnityEngine.Input.GetAxis("Vertical"));
        move *= Runner.DeltaTime * PlayerSpeed;

        _velocity.y += GravityValue * Runner.DeltaTime;

        if (_jumpPressed && _controller.isGrounded)
        {
            _velocity.y += JumpForce;
        }

        // move is already scaled by the delta time, while the velocity is scaled here.
        _controller.Move(move + _velocity * Runner.DeltaTime);

        // Rotate the player to face the movement direction
        if (move != Vector3.zero)
        {
            gameObject.transform.forward = move;
        }

        _jumpPressed = false;
    }

    public void Teleport(Vector3 pos)
    {
        // Move takes an offset, so pos is a displacement, not a target position.
        _controller.Move(pos);
    }
}
