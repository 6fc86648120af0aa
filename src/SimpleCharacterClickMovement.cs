/*
 * Turns click input into hex-grid moves through CharacterHexGridPointAndClickMovement. Start gives
 * the jump sound to the movement component and looks up the "Click" and "ClickPosition" actions.
 * ControlledUpdate does nothing while the first player is dead or paused. During a move, it
 * advances a timer and passes it to Moving, which reports when the jump is finished. Only when
 * idle does a click raycast from the main camera and start a move if MoveTo accepts the hit point.
 */
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.InputSystem;

public class SimpleCharacterClickMovement : ControlledMonoBehaviour
{
    public AudioSource m_jumpSound;

    [SerializeField] private CharacterHexGridPointAndClickMovement m_movement;
    [SerializeField] private ParticleSystem m_landingEffect;
    [SerializeField] private PlayerInput m_playerInput;

    private InputAction m_click;
    private InputAction m_clickPosition;

    private Camera m_Camera;
    private bool m_moving;
    private float m_moveTimer;

    void Start()
    {
        m_Camera = Camera.main;
        m_movement.jumpSound = m_jumpSound;
        m_click = m_playerInput.actions.FindAction("Click");
        m_clickPosition = m_playerInput.actions.FindAction("ClickPosition");
    }

    public override void ControlledUpdate()
    {
        //Stop character from moving when gameover has been reached, no added permanent jump to queue
        if (LevelManager.Instance.Players[0].ConditionState.CurrentState ==
            CharacterStates.CharacterConditions.Dead || LevelManager.Instance.Players[0].ConditionState.CurrentState ==
            CharacterStates.CharacterConditions.Paused)
        {
            return;
        }

        if (m_moving)
        {
            // The timer grows by speed-scaled time. With MaximumSpeed 2 and a 0.016 s frame, it
            // gains 0.032.
            m_moveTimer += Time.deltaTime * m_movement.MaximumSpeed;
            if (m_movement.Moving(m_moveTimer))
            {
                // Resetting here lets the next jump start its timer from 0.
                m_moveTimer = 0;
                m_moving = false;
                
                m_landingEffect.Play();
            }
        }
        else if (m_click.WasPressedThisFrame())
        {
            Vector3 screenPosition = m_clickPosition.ReadValue<Vector2>();

            // The ray can hit any collider, and a click that hits nothing does nothing.
            if (Physics.Raycast(m_Camera.ScreenPointToRay(screenPosition), out var hit))
            {
                if (m_movement.MoveTo(hit.point)) m_moving = true;
            }
        }
    }
}
