/*
 * Places ice blocks on empty cells where the player clicks, keeping at most five at a time.
 * ControlledStart must run before ControlledUpdate, because it caches the camera, grid, input
 * actions and buttons. A click is raycast into the world, ignored if it lands over an active UI
 * button, and snapped to a cell. If the cell is empty, a block is spawned there, the cell becomes
 * walkable, and the block is stored in a ring buffer together with the cell's previous type. Each
 * placement then raises m_blockSpawned and clears fog. Once five exist, the oldest block sinks and
 * its cell reverts after a delay. ColourChange tints the newest blocks by age.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine.Events;

public class SpawnBlock : ControlledMonoBehaviour
{
    public UnityEvent m_blockSpawned;

    [SerializeField] public RemoveFog m_fog;
    [SerializeField] private Material m_darkestIce;
    [SerializeField] private Material m_ice2;
    [SerializeField] private Material m_ice3;
    [SerializeField] private Material m_ice4;
    [SerializeField] private Material m_sinkingIce;
    [SerializeField] private GameObject m_block;
    [SerializeField] private GameObject m_hexGrid;
    [SerializeField] private GameObject m_tutorialButton;
    [SerializeField] private GameObject m_pauseButton;
    [SerializeField] private GameObject m_resumeButton;
    [SerializeField] private GameObject m_restartButton;
    [SerializeField] private GameObject m_menuButton;
    [SerializeField] private PlayerInput m_playerInput;
    [SerializeField] private ParticleSystem m_damageNumber;
    [SerializeField] private Camera m_uICamera;
    private Camera m_Camera;
    private GridHex m_grid;

    private GameObject[] m_blocks;
    private FieldType[] m_blockCellTypes;
    private const int m_blocksAmount = 5;
    private int m_index;
    private Material[] m_colourChange;
    private GameObject[] m_buttons;

    InputAction m_click;
    InputAction m_clickPosition;

    public override void ControlledStart()
    {
        m_Camera = Camera.main;
        m_grid = m_hexGrid.GetComponent<GridCreator>().GetGrid();
        m_blocks = new GameObject[m_blocksAmount];
        m_blockCellTypes = new FieldType[m_blocksAmount];
        m_index = 0;
        m_colourChange = new Material[] { m_ice2, m_ice3, m_ice4, m_darkestIce };
        m_click = m_playerInput.actions.FindAction("Click");
        m_clickPosition = m_playerInput.actions.FindAction("ClickPosition");
        m_buttons = new GameObject[] { m_tutorialButton, m_pauseButton, m_resumeButton, m_restartButton, m_menuButton };
    }

    public override void ControlledUpdate()
    {
        // No placement happens while the first player is Dead or Paused.
        if (LevelManager.Instance.Players[0].ConditionState.CurrentState == CharacterStates.CharacterConditions.Dead || LevelManager.Instance.Players[0].ConditionState.CurrentState == CharacterStates.CharacterConditions.Paused)
            return;

        if (m_click.WasPressedThisFrame())
        {
            Vector3 pos = m_clickPosition.ReadValue<Vector2>();
            Ray ray = m_Camera.ScreenPointToRay(pos);

            // Raycast to determine if there is any object hit
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // The world hit point is projected back to screen space to test it against the UI
                // buttons.
                if (ClickedOnButton(hit.point))
                    return;

                m_grid.GetCenter(hit.point, out Vector2Int cell);
                Vector3 worldPos = m_grid.GetWorldPosition(cell);
                if (m_grid.GetFieldTypeValue(cell) == FieldType.EmptySpot || m_grid.GetFieldTypeValue(cell) == FieldType.EmptySpotWithoutRandomSpawns)//if empty there should not be a block so it wont happen ever
                {
                    float blockHalfHeight = m_block.transform.localScale.y / 2;
                    // The block starts half its height below the cell so its top is at the
                    // surface, and MoveBlock then raises it by its Y scale.
                    Vector3 blockPosition = new Vector3(worldPos.x, worldPos.y - blockHalfHeight, worldPos.z);
                    GameObject newBlock = Instantiate(m_block, blockPosition, m_block.transform.rotation);
                    // The previous empty type is captured before being overwritten, so it can be
                    // restored when the block is removed.
                    FieldType cellType = m_grid.GetFieldTypeValue(cell);
                    m_grid.SetFieldTypeValue(cell, FieldType.WalkableGround);
                    // m_index never wraps; once it reaches 5, slot m_index % 5 holds the oldest
                    // block, so the sixth placement (m_index 5) replaces slot 0.
                    if (m_index >= m_blocks.Length)
                        RemoveOldestBlock(newBlock);
                    else
                        m_blocks[m_index] = newBlock;
                    // Written after RemoveOldestBlock has already passed that slot's old type to
                    // its coroutine, so the order matters.
                    m_blockCellTypes[m_index % m_blocks.Length] = cellType;

                    m_damageNumber.transform.position = worldPos;
                    m_blockSpawned.Invoke();
                    m_index++;

                    m_fog.NewTileReached(worldPos);
                }
            }
        }
    }

    public void ColourChange()
    {
        if (m_index > 0)
        {
            // Walks back from the newest block, giving materials ice2, ice3, ice4 and then
            // darkestIce. With m_index 7, slots 1, 0, 4 and 3 are tinted and slot 2 keeps its
            // material. Negative indices are skipped while fewer than four blocks exist.
            int loop = m_index - 1;
            int newMaterial = 0;
            while (loop > m_index - 5)
            {
                if (loop >= 0)
                    m_blocks[loop % m_blocksAmount].GetComponent<Renderer>().material = m_colourChange[newMaterial];
                loop--;
                newMaterial++;
            }
        }
    }

    private void RemoveOldestBlock(GameObject newBlock)//Not pretty, but works. Would be prettier if it fired on event with callback.
    {
        int index = m_index % m_blocks.Length;
        m_blocks[index].GetComponent<MoveBlock>().ToBeDestroyed = true;
        StartCoroutine(DestroyBlock(m_blocks[index], m_blockCellTypes[index]));
        m_blocks[index] = newBlock;
    }

    private IEnumerator DestroyBlock(GameObject oldBlock, FieldType cellType)
    {
        oldBlock.GetComponent<Renderer>().material = m_sinkingIce;
        // The cell stays walkable during the sinking delay and only then reverts to the empty type
        // it had before the block.
        yield return new WaitForSeconds(1.2f);
        m_grid.SetFieldTypeValue(oldBlock.transform.position, cellType);
        Destroy(oldBlock);
    }

    bool ClickedOnButton(Vector3 worldPosition)
    {
        Vector3 pos = Camera.main.WorldToScreenPoint(worldPosition);
        foreach (var button in m_buttons)
        {
            // Only buttons active in the hierarchy count, and their rects are tested with the UI
            // camera.
            if (button.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(button.GetComponent<RectTransform>(), pos, m_uICamera))
                return true;
        }
        return false;
    }
}
