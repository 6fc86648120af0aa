/*
 * Checks the rules that the jobs rest on, each in a freshly loaded scene: jump reach and blocking,
 * freezes while paused or after the countdown ends, the five-block limit with its ageing ice, and
 * the gate on winning. Some tests rewrite field types on the grid to build an exact layout before
 * clicking.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.TopDownEngine;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void AJumpNeedsAWalkableTileWithinThreeCellsAndNoRockBetween()
    {
        Play.Load("BasicScene");
        GridHex grid = Play.Grid;
        // Makes (4, 0) through (7, 0) walkable so that only distance and obstacles decide; (7, 0)
        // is four cells from the start at (3, 0) and is refused.
        for (int x = 4; x <= 7; x++)
        {
            grid.SetFieldTypeValue(new Vector2Int(x, 0), FieldType.WalkableGround);
        }
        Play.At("click", new Vector2Int(7, 0));
        Assert.Contains("Cannot move to (7, 0)", Play.Log);

        // Ground that is not walkable on (5, 0) lies between the player and (6, 0), so that jump
        // is refused; made walkable again, it succeeds.
        grid.SetFieldTypeValue(new Vector2Int(5, 0), FieldType.NotWalkableGround);
        Play.At("click", new Vector2Int(6, 0));
        Assert.Contains("Cannot move to (6, 0)", Play.Log);

        grid.SetFieldTypeValue(new Vector2Int(5, 0), FieldType.WalkableGround);
        Play.At("click", new Vector2Int(6, 0));
        Play.Do("wait 1");
        Assert.Equal(new Vector2Int(6, 0), Play.TileOf(Play.Player.transform.position));
    }

    [Fact]
    public void NothingMovesOrRisesWhilePausedOrDead()
    {
        Play.Load("BasicScene");
        List<Vector2Int> empty = Play.Cells(FieldType.EmptySpot);
        Play.At("point", empty[0]);
        Transform lifted = Play.Grid.GetTile(empty[0]).transform;
        float liftedHeight = lifted.position.y;
        // The pointer lifted empty[0] before the pause; its height below shows whether the hover
        // froze.
        Play.Do("button Pause");

        foreach (CharacterStates.CharacterConditions condition in new[] { CharacterStates.CharacterConditions.Paused, CharacterStates.CharacterConditions.Dead })
        {
            if (condition == CharacterStates.CharacterConditions.Dead)
            {
                // The countdown running out is the game over, and a pause does not end it.
                Play.Do("button Resume", "wait 181", "button Pause", "button Resume");
            }
            float timeLeft = Play.TimeLeft;
            // A click on reachable (4, 0) and a click on an empty cell must both do nothing: no
            // jump, the player stays on (3, 0) and no block rises.
            Play.At("click", new Vector2Int(4, 0));
            Play.At("click", empty[1]);
            Play.Do("wait 1");
            if (condition == CharacterStates.CharacterConditions.Paused)
            {
                // The pause holds the countdown.
                Assert.Equal(timeLeft, Play.TimeLeft);
            }
            Assert.DoesNotContain("Can move", Play.Log);
            Assert.Equal(new Vector2Int(3, 0), Play.TileOf(Play.Player.transform.position));
            Assert.Equal(FieldType.EmptySpot, Play.Grid.GetFieldTypeValue(empty[1]));
            // The hover freezes while paused, and follows the pointer otherwise.
            Assert.Equal(condition == CharacterStates.CharacterConditions.Paused, lifted.position.y == liftedHeight);
        }
    }

    [Fact]
    public void TheSixthBlockSinksTheOldestAndOlderBlocksTakeDarkerIce()
    {
        Play.Load("BasicScene");
        // Takes six inner empty cells; the first five clicks raise five blocks.
        List<Vector2Int> cells = Play.Cells(FieldType.EmptySpot).Take(6).ToList();
        foreach (Vector2Int cell in cells.Take(5))
        {
            Play.At("click", cell);
        }
        List<GameObject> blocks = Play.All("Block(Clone)");
        // In creation order the oldest block wears the darkest ice, and the newest has no
        // material, so ?. yields null.
        Assert.Equal(new[] { "DarkestIce", "Ice4", "Ice3", "Ice2", null }, blocks.Select(b => b.GetComponent<Renderer>().material?.name));

        // A sixth click turns the oldest block to sinking ice, and each older material shifts one
        // block newer.
        Play.At("click", cells[5]);
        Assert.Equal("SinkingIce", blocks[0].GetComponent<Renderer>().material.name);
        Assert.Equal(new[] { "DarkestIce", "Ice4", "Ice3", "Ice2" }, blocks.Skip(1).Select(b => b.GetComponent<Renderer>().material.name));
        // The sinking block frees its cell between 1.18 and 1.20 seconds, and then it is
        // destroyed.
        Play.Do("wait 1.18");
        Assert.Equal(FieldType.WalkableGround, Play.Grid.GetFieldTypeValue(cells[0]));
        Play.Do("wait 0.02");
        Assert.Equal(FieldType.EmptySpot, Play.Grid.GetFieldTypeValue(cells[0]));
        Assert.True(blocks[0] == null);

        // Tile (1, 53) lies under the Tutorial button.
        Play.Grid.SetFieldTypeValue(new Vector2Int(1, 53), FieldType.EmptySpot);
        // The button takes this click, so the cell stays empty and five blocks remain.
        Play.At("click", new Vector2Int(1, 53));
        Assert.Equal(FieldType.EmptySpot, Play.Grid.GetFieldTypeValue(new Vector2Int(1, 53)));
        Assert.Equal(5, Play.All("Block(Clone)").Count);
    }

    [Fact]
    public void CanWinOnlyOnceCreationHasFinished()
    {
        Play.Load("Intro");
        // Builds a handler and a pickup by hand and links them through the private
        // m_collectiblesHandler field, so CanWin depends only on the handler's finished-creating
        // flag.
        CollectiblesHandler handler = new GameObject("Collectibles").AddComponent<CollectiblesHandler>();
        CollectiblesPickup pickup = new GameObject("Player").AddComponent<CollectiblesPickup>();
        typeof(CollectiblesPickup).GetField("m_collectiblesHandler", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(pickup, handler.gameObject);
        Assert.False(pickup.CanWin());
        handler.SetFinishedCreatingTrue();
        Assert.True(pickup.CanWin());
    }
}
