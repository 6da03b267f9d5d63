/*
 * Builds the Player action map once, in the constructor, and hands out its actions through the
 * PlayerActions struct. Player makes a new struct on each read, but every copy points back to this
 * one map, so enabling or disabling through any copy affects them all. Dispose releases the map.
 */
using System;
using UnityEngine.InputSystem;

/// <summary>
/// The wrapper for the game's input actions: the Player map with Move (WASD and arrows), Jump
/// (Space), Attack (J), Interact (E) and Cancel (Escape).
/// </summary>
public class InputSystem_Actions : IDisposable
{
    private readonly InputActionMap m_Player;

    public InputSystem_Actions()
    {
        m_Player = new InputActionMap("Player");
        // Each direction gets two keys, so WASD and the arrow keys drive the same 2D vector.
        m_Player.AddAction("Move", InputActionType.Value).AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d")
            .With("Up", "<Keyboard>/upArrow").With("Down", "<Keyboard>/downArrow")
            .With("Left", "<Keyboard>/leftArrow").With("Right", "<Keyboard>/rightArrow");
        m_Player.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        m_Player.AddAction("Attack", InputActionType.Button, "<Keyboard>/j");
        m_Player.AddAction("Interact", InputActionType.Button, "<Keyboard>/e");
        m_Player.AddAction("Cancel", InputActionType.Button, "<Keyboard>/escape");
    }

    public PlayerActions Player => new PlayerActions(this);

    public void Dispose()
    {
        m_Player.Dispose();
    }

    public struct PlayerActions
    {
        private readonly InputSystem_Actions m_Wrapper;

        public PlayerActions(InputSystem_Actions wrapper)
        {
            m_Wrapper = wrapper;
        }

        /// <summary>
        /// Each read looks the action up by name; a name not in the map gives null.
        /// </summary>
        public InputAction Move => m_Wrapper.m_Player.FindAction("Move");
        public InputAction Jump => m_Wrapper.m_Player.FindAction("Jump");
        public InputAction Attack => m_Wrapper.m_Player.FindAction("Attack");
        public InputAction Interact => m_Wrapper.m_Player.FindAction("Interact");
        public InputAction Cancel => m_Wrapper.m_Player.FindAction("Cancel");

        public void Enable()
        {
            m_Wrapper.m_Player.Enable();
        }

        public void Disable()
        {
            m_Wrapper.m_Player.Disable();
        }
    }
}
