/*
 * A TopDownEngine ability that makes the character hop between hex cells. MoveTo snaps the
 * requested point to a cell and checks the jump range, the target's FieldType and a sampled
 * straight path. If all pass, it stores the start, a raised midpoint and the goal, then triggers
 * the stretch animation and the jump sound. Moving must then be called repeatedly with a rising
 * delta. It slerps first to the midpoint and then to the goal, and on landing it triggers squash
 * and clears fog. m_moveToMiddle and m_deltaMiddle carry the phase between calls, so Moving only
 * makes sense after MoveTo has returned true.
 */
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

namespace MoreMountains.TopDownEngine
{
    /// <summary>
    /// Add this ability to a character and it'll be able to jump from cell to cell on a hex grid.
    /// </summary>
    [AddComponentMenu("TopDown Engine/Character/Abilities/Character HexGrid Movement")]
    public class CharacterHexGridPointAndClickMovement : CharacterAbility
    {
        [Header("Movement")]
        [Tooltip("the maximum amount of cells the character can jump")]
        public float m_maxJumpDistance = 3.1f;

        [Tooltip("the maximum speed of the character")]
        public float MaximumSpeed = 2f;

        public AudioSource jumpSound;
        public RemoveFog removeFog;
        private GridHex m_grid;
        private float m_deltaMiddle;
        public Animator m_squashStretch;
        private bool m_moveToMiddle = true;
        [SerializeField] private GameObject m_hexGrid;
        [SerializeField] private float heightOffset;
        private Vector3 m_current;
        private Vector3 m_middle;
        private Vector3 m_goal;
        private Vector3 m_direction;

        public bool MoveTo(Vector3 goal)
        {
            // The grid is re-read on every call, and MovementNotBlocked relies on m_grid having
            // been set here.
            m_grid = m_hexGrid.GetComponent<GridCreator>().GetGrid();
            m_grid.GetCenter(transform.position, out Vector2Int start);
            m_grid.GetCenter(goal, out Vector2Int target);
            // From here on, goal is the target cell's centre rather than the raw clicked point.
            goal = m_grid.GetWorldPosition(target);

            // Cell-unit distance between the two cell centres; a world distance of 3 with a cell
            // size of 1.5 gives 2.
            float distance = Vector3.Distance(m_grid.GetWorldPosition(start), goal) / m_grid.GetCellSize();
            // The jump is rejected for the own cell, for targets that are too far or not
            // WalkableGround, and for blocked paths. (int)(distance + 0.49f) rounds to a step
            // count, so 1.73 becomes 2.
            if (start != target && distance < m_maxJumpDistance && m_grid.GetFieldTypeValue(target) == FieldType.WalkableGround
            && MovementNotBlocked(transform.position, goal ,(int)(distance + 0.49f)))
            {
                m_current = transform.position;
                m_direction = goal - transform.position;
                // Y is flattened so that CurrentDirection stays horizontal.
                m_direction.y = 0;
                _controller.CurrentDirection = m_direction.normalized;
                m_goal = m_grid.GetWorldPosition(target);
                // The midpoint is halfway along the jump and lifted by twice heightOffset, while
                // the goal itself is only lifted by heightOffset at the next step, which gives the
                // hop its arc.
                m_middle = (m_current + (m_goal - m_current) / 2) + new Vector3(0f, heightOffset * 2, 0f);
                Debug.Log(string.Format("Can move to {0}", target));
                m_goal.y += heightOffset;
                m_squashStretch.SetTrigger("stretch");
                jumpSound.Play();
                return true;
            }
            Debug.Log(string.Format("Cannot move to {0}, {1}, {2}", target, Vector3.Distance(m_grid.GetWorldPosition(start), m_grid.GetWorldPosition(target)), m_grid.GetFieldTypeValue(target)));
            return false;
        }

        public bool Moving(float delta)
        {
            //This works but starts too fast I think
            Vector3 moveVector;
            if (m_moveToMiddle)
            {
                moveVector = Vector3.Slerp(m_current, m_middle, delta);
                transform.SetPositionAndRotation(moveVector, new Quaternion());

                // Only x and z are compared, with a tolerance of 0.1. The delta at this moment is
                // stored so that the second half starts again from t = 0; reaching the middle at
                // delta 0.9 means the later phase uses delta - 0.9.
                if (Mathf.Abs(moveVector.x - m_middle.x) < 0.1 && Mathf.Abs(moveVector.z - m_middle.z) < 0.1)
                {
                    m_moveToMiddle = false;
                    m_deltaMiddle = delta;
                }
            }
            else
            {
                moveVector = Vector3.Slerp(m_middle, m_goal, delta - m_deltaMiddle);
                transform.SetPositionAndRotation(moveVector, new Quaternion());

                if (Mathf.Abs(moveVector.x - m_goal.x) < 0.1 && Mathf.Abs(moveVector.z - m_goal.z) < 0.1)
                {
                    // Landing resets the phase for the next jump, then clears fog ahead in the
                    // direction of the jump.
                    m_moveToMiddle = true;
                    m_deltaMiddle = 0f;
                    m_squashStretch.SetTrigger("squash");
                    removeFog.lookDirection = m_direction;
                    removeFog.ClearFogInLineOfSight();
                }
            }

            // Returns true only while within 0.1 of the goal in x and z.
            return Mathf.Abs(moveVector.x - m_goal.x) < 0.1 && Mathf.Abs(moveVector.z - m_goal.z) < 0.1;
        }

        public bool MovementNotBlocked(Vector3 current, Vector3 goal, int distance)
        {
            // Samples twice per cell step; a distance of 2 gives 4 samples, each a quarter of the
            // way, with the last one landing on the goal.
            distance *= 2;
            Vector3 distVector = (goal - current) / distance;

            for(int i = 0;i < distance; i++)
            {
                Debug.DrawLine(current, current + distVector, Color.red, 3f);
                current += distVector;
                m_grid.GetCenter(current, out Vector2Int center, out Vector2Int center2);
                // A non-zero center2 means the sample lies between two cells, and both are checked
                // for blocking.
                if (center2 != Vector2Int.zero)
                {
                    if (m_grid.GetFieldTypeValue(center) == FieldType.NotWalkableGround || m_grid.GetFieldTypeValue(center2) == FieldType.NotWalkableGround)
                        return false;
                }
                else
                {
                    if (m_grid.GetFieldTypeValue(center) == FieldType.NotWalkableGround)
                        return false;
                }
            }
            return true;
        }
    }
}
