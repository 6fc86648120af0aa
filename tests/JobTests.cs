/*
 * Runs each gameplay job end to end through Play, which loads a scene, feeds it the host's text
 * commands and reads back the console log and the active objects. Play.Load clears the log, so log
 * assertions only see output written since that load. One test instead starts the built host as
 * its own dotnet process, pipes a whole command script into it and matches the combined output.
 * The last test drives the square Grid directly, with no scene.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MoreMountains.TopDownEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job, through the scenes as the host builds and runs them.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Counts every object named Fog(Clone) whose particle system is playing, active or not; the
    /// level test expects most tiles fogged, and the jump test expects the count to drop.
    /// </summary>
    private static int Fogged() => Engine.Objects.Count(o => o.name == "Fog(Clone)" && o.GetComponent<ParticleSystem>().isPlaying);

    [Fact]
    public void IntroOpensTheMainMenuAfterFiveSeconds()
    {
        Play.Load("Intro");
        Play.Do("wait 4.9");
        Assert.Equal("Intro", Play.Scene);
        // The 4.9 s wait leaves the intro in place and 0.1 s more crosses five seconds, so the
        // switch is pinned between these two checks.
        Play.Do("wait 0.1");
        Assert.Equal("MainMenu", Play.Scene);
    }

    [Fact]
    public void MenuButtonsLoadTheirScenes()
    {
        Play.Load("MainMenu");
        // Play.Scene reads the last "Scene X;" line in the log, so each assertion sees the scene
        // that the button just loaded.
        Play.Do("button Credits");
        Assert.Equal("CreditsScene", Play.Scene);
        Play.Do("button Back");
        Assert.Equal("MainMenu", Play.Scene);
        Play.Do("button Start");
        Assert.Equal("BasicScene", Play.Scene);
        Play.Do("button Menu");
        Assert.Equal("MainMenu", Play.Scene);
    }

    [Fact]
    public void TheHostPlaysASessionUntilQuit()
    {
        // Starts Example.dll from the test output folder through dotnet with both standard streams
        // redirected, so the script below acts as the host's console.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using Process host = Process.Start(start);
        // Each command sits on its own line: wait out the intro, start the level, click a screen
        // point that the output shows lands on tile (4, 0), wait for the jump, report the player,
        // go back to the menu, quit and look up Main.
        host.StandardInput.Write("wait 5\nbutton Start\nclick 87.5 55\nwait 1\nfind Player\nbutton Menu\nbutton Quit\nfind Main\n");
        // Closing standard input ends the script; ReadToEnd then collects everything the host
        // writes until its output closes.
        host.StandardInput.Close();
        string output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();

        // (.|\n)* lets each part sit anywhere later in the output, so the pattern fixes only the
        // order: menu, level, collectible count, then the jump report followed directly by the
        // player at x near -41 and z of -34.5.
        Assert.Matches(@"Scene MainMenu(.|\n)*Scene BasicScene(.|\n)*Collectibles picked up: 0/\d(.|\n)*Can move to \(4, 0\)\nPlayer at \(-41\.\d+, [\d.]+, -34\.5\)", output);
        Assert.EndsWith("Scene MainMenu; buttons: Start, Credits, Quit", output.Trim());
    }

    [Fact]
    public void BasicSceneBuildsTheLevel()
    {
        Play.Load("BasicScene");
        GridHex grid = Play.Grid;
        // The level is 63 by 54 tiles: (62, 53) is the last cell, and one step past either edge
        // gives no tile.
        Assert.NotNull(grid.GetTile(new Vector2Int(62, 53)));
        Assert.Null(grid.GetTile(new Vector2Int(63, 0)));
        Assert.Null(grid.GetTile(new Vector2Int(0, 54)));
        // (3, 0) is the player's starting cell, as RuleTests expects, and (58, 53) must also be
        // walkable ground.
        Assert.Equal(FieldType.WalkableGround, grid.GetFieldTypeValue(new Vector2Int(3, 0)));
        Assert.Equal(FieldType.WalkableGround, grid.GetFieldTypeValue(new Vector2Int(58, 53)));
        Assert.NotNull(Play.Find("StartPlatform(Clone)"));
        Assert.NotNull(Play.Find("EndPlatform(Clone)"));

        // Counts cells holding ground of either kind across all 63 x 54 = 3402 cells.
        int taken = 0;
        for (int x = 0; x < 63; x++)
        {
            for (int y = 0; y < 54; y++)
            {
                FieldType type = grid.GetFieldTypeValue(new Vector2Int(x, y));
                taken += type == FieldType.WalkableGround || type == FieldType.NotWalkableGround ? 1 : 0;
            }
        }
        // Ten tiles belong to the start and end; a group placed last may overrun the count by 6.
        int placed = taken - 10;
        // With integer division the bounds are 3402 * 9 / 100 = 306 and 3402 * 14 / 100 + 6 = 476
        // + 6 = 482 placed cells.
        Assert.InRange(placed, 3402 * 9 / 100, 3402 * 14 / 100 + 6);
        // The number of placed ground cells must equal the number of island and rock objects.
        Assert.Equal(placed, Play.All("Island(Clone)").Count + Play.All("Rocks(Clone)").Count);

        // Reads the fog of every tile's HexMeshRenderer in row order: i % 63 is x and i / 63 is y,
        // so i = 64 gives (1, 1).
        List<ParticleSystem> fogs = Enumerable.Range(0, 63 * 54).Select(i => grid.GetTile(new Vector2Int(i % 63, i / 63)).GetComponent<HexMeshRenderer>().fog).ToList();
        // 3402 distinct systems means each tile owns its own fog and none is shared.
        Assert.Equal(3402, fogs.Distinct().Count());
        Assert.True(Fogged() > 3000);

        // One to four collectibles spawn, each with its own arrow, and the log reports that none
        // of them is picked up yet.
        int collectibles = Play.All("Collectible(Clone)").Count;
        Assert.InRange(collectibles, 1, 4);
        Assert.Equal(collectibles, Play.All("Arrow(Clone)").Count);
        Assert.Contains($"Collectibles picked up: 0/{collectibles}\n", Play.Log);
    }

    [Fact]
    public void AClickOnANearbyIslandMakesThePlayerJumpThere()
    {
        Play.Load("BasicScene");
        // The fog count before the jump is the baseline that landing must lower.
        int fogged = Fogged();
        Play.At("click", new Vector2Int(4, 0));
        Play.Do("wait 1");
        Assert.Contains("Can move to (4, 0)", Play.Log);
        // TileOf maps the position back through GetCenter, so the player only needs to stand
        // within the tile.
        Assert.Equal(new Vector2Int(4, 0), Play.TileOf(Play.Player.transform.position));
        Assert.True(Play.Find("LandingEffect").GetComponent<ParticleSystem>().isPlaying);
        Assert.True(Fogged() < fogged);

        // (9, 0) lies beyond jump reach, so this click is refused and the player stays on (4, 0).
        Play.At("click", new Vector2Int(9, 0));
        Play.Do("wait 1");
        Assert.Contains("Cannot move to (9, 0)", Play.Log);
        Assert.Equal(new Vector2Int(4, 0), Play.TileOf(Play.Player.transform.position));
    }

    [Fact]
    public void AClickOnAnEmptyTileRaisesAnIceBlock()
    {
        Play.Load("BasicScene");
        GridHex grid = Play.Grid;
        // Takes the first inner empty cell whose whole two-step ring is still fogged, so any
        // clearing checked below can only come from this click.
        Vector2Int cell = Play.Cells(FieldType.EmptySpot).First(c => grid.GetNeighboursNeighbours(c).All(n => grid.GetTile(n).GetComponent<HexMeshRenderer>().fog.isPlaying));
        float timeLeft = Play.TimeLeft;
        Play.At("click", cell);

        Assert.Equal(FieldType.WalkableGround, grid.GetFieldTypeValue(cell));
        // Raising a block costs two seconds, and one frame of Scenes.FrameLength also passes
        // during the click.
        Assert.Equal(timeLeft - 2 - Scenes.FrameLength, Play.TimeLeft, 3);
        Assert.True(Play.Find("DamageNumber").GetComponent<ParticleSystem>().isPlaying);
        // Fog clears from every cell within two steps of the block, 18 cells for an inner cell.
        Assert.All(grid.GetNeighboursNeighbours(cell), n => Assert.False(grid.GetTile(n).GetComponent<HexMeshRenderer>().fog.isPlaying));
        GameObject block = Play.Find("Block(Clone)");
        Assert.Equal(cell, Play.TileOf(block.transform.position));
        // The block starts low and has risen one unit two seconds later.
        float low = block.transform.position.y;
        Play.Do("wait 2");
        Assert.Equal(low + 1, block.transform.position.y, 1);
    }

    [Fact]
    public void TheJumpRangeIndicatorsStandOnTheCellsAroundThePlayer()
    {
        Play.Load("BasicScene");
        Play.At("click", new Vector2Int(4, 0));
        Play.Do("wait 1");

        GridHex grid = Play.Grid;
        HashSet<Vector2Int> expected = new HashSet<Vector2Int> { new Vector2Int(4, 0) };
        // Three rounds of neighbour expansion from (4, 0) collect every cell within three steps;
        // the player's own cell is removed afterwards.
        for (int step = 0; step < 3; step++)
        {
            // ToList copies the new cells first, because a HashSet cannot be changed while it is
            // being enumerated.
            expected.UnionWith(expected.SelectMany(grid.GetNeighbours).ToList());
        }
        expected.Remove(new Vector2Int(4, 0));
        // Indicators at y of -1 or lower count as hidden; the shown ones must cover the expected
        // cells exactly once each, at height 0.05.
        List<Vector3> shown = grid.TileInJumpDistanceIndicators.Select(t => t.transform.position).Where(p => p.y > -1).ToList();
        Assert.Equal(expected, shown.Select(Play.TileOf).ToHashSet());
        Assert.Equal(expected.Count, shown.Count);
        Assert.All(shown, p => Assert.Equal(0.05f, p.y, 3));
    }

    [Fact]
    public void TheHoverLiftsTheEmptyTileUnderThePointer()
    {
        Play.Load("BasicScene");
        List<Vector2Int> empty = Play.Cells(FieldType.EmptySpot);
        Transform tile = Play.Grid.GetTile(empty[0]).transform;
        // Keeps the resting position and scale; pointing lifts the tile and thickens it by 0.2,
        // and pointing elsewhere restores both.
        Vector3 position = tile.position, scale = tile.localScale;

        Play.At("point", empty[0]);
        Assert.Equal(position.y + 0.2f, tile.position.y, 3);
        Assert.Equal(scale.y + 0.2f, tile.localScale.y, 3);
        // empty[^1] is the last cell in the list, so the hover moves to a different tile.
        Play.At("point", empty[^1]);
        Assert.Equal(position.y, tile.position.y, 3);
        Assert.Equal(scale.y, tile.localScale.y, 3);
        Assert.Equal(position.y + 0.2f, Play.Grid.GetTile(empty[^1]).transform.position.y, 3);
    }

    [Fact]
    public void TouchingACollectiblePicksItUp()
    {
        Play.Load("BasicScene");
        List<GameObject> collectibles = Play.All("Collectible(Clone)");
        GameObject collectible = collectibles[0];
        // After a second the collectible bobs by sin(Time.time) * 0.5 around its spawn height.
        float spawnHeight = collectible.GetComponent<Collectible>().InstantiatedPosition.y;
        Play.Do("wait 1");
        Assert.Equal(spawnHeight + Mathf.Sin(Time.time) * 0.5f, collectible.transform.position.y, 3);

        GameObject arrow = collectible.GetComponent<Collectible>().Arrow;
        float timeLeft = Play.TimeLeft;
        // Putting the player one unit under the collectible and running a frame counts as touching
        // it.
        Play.MovePlayer(collectible.transform.position - new Vector3(0, 1, 0));

        Assert.Contains($"Collectibles picked up: 1/{collectibles.Count}\n", Play.Log);
        Assert.True(Play.Field<AudioSource>(Play.Player.GetComponent<CollectiblesPickup>(), "m_collectSound").isPlaying);
        // Compared with == because a destroyed Unity object only equals null through its
        // overloaded operator.
        Assert.True(collectible == null);
        Assert.True(arrow == null);
        // A pickup adds 30 seconds, less the frame that the move runs.
        Assert.Equal(timeLeft + 30 - Scenes.FrameLength, Play.TimeLeft, 3);
    }

    [Fact]
    public void ArrowsPointFromThePlayerToTheirGoals()
    {
        Play.Load("BasicScene");
        // A short wait lets the arrows update once before their placement is read.
        Play.Do("wait 0.04");
        GameObject collectible = Play.All("Collectible(Clone)")[0];
        Transform arrow = collectible.GetComponent<Collectible>().Arrow.transform;
        Vector3 player = Play.Player.transform.position;
        Vector3 screen = Camera.main.WorldToScreenPoint(player);
        Assert.Equal(screen.x, arrow.position.x, 2);
        // Each arrow sits 24.5 pixels above the player's screen point.
        Assert.Equal(screen.y + 24.5f, arrow.position.y, 2);
        Vector3 goal = collectible.transform.position - player;
        // The z rotation is the bearing from player to collectible, atan2(x, z) in degrees, turned
        // by 180.
        Assert.Equal(Mathf.Atan2(goal.x, goal.z) * 180 / Mathf.PI + 180, arrow.localEulerAngles.z, 1);
        float maxDistance = arrow.GetComponent<DirectionalArrow>().MaxArrowDistance;
        // Opacity falls linearly with distance: at MaxArrowDistance it is 1 - 0.87 = 0.13, and at
        // half that distance 0.565.
        Assert.Equal(1 - 0.87f * Vector3.Distance(collectible.transform.position, player) / maxDistance, arrow.GetComponentInChildren<Image>().color.a, 2);

        CollectAll();
        Play.Do("wait 0.02");
        // Once every collectible is taken, one arrow remains; it aims at the end platform, and the
        // portal's emission and light turn on.
        DirectionalArrow final = Play.All("Arrow(Clone)").Single().GetComponent<DirectionalArrow>();
        Assert.Equal(Play.Find("EndPlatform(Clone)").transform.position, final.EndIslandPosition);
        Assert.True(Play.Find("Portal").GetComponent<ParticleSystem>().emission.enabled);
        Assert.NotNull(Play.Find("PortalLight"));
    }

    /// <summary>
    /// Moves the player under each active collectible in turn, one frame apiece.
    /// </summary>
    private static void CollectAll()
    {
        foreach (GameObject collectible in Play.All("Collectible(Clone)"))
        {
            Play.MovePlayer(collectible.transform.position - new Vector3(0, 1, 0));
        }
    }

    /// <summary>
    /// Then steps onto the end platform, which wins once nothing is left to collect.
    /// </summary>
    private static void CollectAllAndEnterTheEndArea()
    {
        CollectAll();
        Play.MovePlayer(Play.Find("EndPlatform(Clone)").transform.position + new Vector3(0, 1, 0));
    }

    [Fact]
    public void WinningStoresTheScoreAndOpensTheHighscoreScene()
    {
        Play.Load("BasicScene");
        // Stepping onto the end before collecting anything must not win; the player is then sent
        // back to Scenes.StartTile.
        Play.MovePlayer(Play.Find("EndPlatform(Clone)").transform.position + new Vector3(0, 1, 0));
        Play.Do("wait 2");
        Assert.Equal("BasicScene", Play.Scene);
        Play.MovePlayer(Scenes.StartTile + new Vector3(0, 1, 0));

        CollectAllAndEnterTheEndArea();
        float timeLeft = Play.TimeLeft;
        // The score is stored as soon as the win registers.
        Assert.Equal(timeLeft, PlayerPrefs.GetFloat("highscore"));
        // The countdown stops at the win, and the portal fog appears between 0.48 and 0.50 seconds
        // later, when the arrows are gone.
        Play.Do("wait 0.48");
        Assert.Equal(timeLeft, Play.TimeLeft);
        Assert.Null(Play.Find("PortalFog"));
        Play.Do("wait 0.02");
        Assert.NotNull(Play.Find("PortalFog"));
        Assert.Null(Play.Find("Arrow(Clone)"));
        Play.Do("wait 1");
        Assert.Equal("HighscoreScene", Play.Scene);
        Assert.Contains($"New Highscore: {timeLeft:0.00}", Play.Log);

        Play.Do("button Again");
        // Taking 100 seconds off makes the second win worse than the stored best, so the screen
        // shows both scores.
        Play.Find("Timer").GetComponent<AlterTime>().SubtractTime(100);
        CollectAllAndEnterTheEndArea();
        float slower = Play.TimeLeft;
        Play.Do("wait 1.5");
        Assert.Equal("HighscoreScene", Play.Scene);
        Assert.Contains($"Your score: {slower:0.00} sec            Current Highscore: {timeLeft:0.00} sec", Play.Log);
    }

    /// <summary>
    /// Counts log lines for the full red vignette shake of 1.5 s; the 0.01 s shake logged later is
    /// not counted.
    /// </summary>
    private static int Shakes() => Play.Log.Split('\n').Count(l => l == "Vignette shake: RGBA(1.000, 0.000, 0.000, 0.937) for 1.5 s");

    [Fact]
    public void RunningOutOfTimeTurnsTheTimerRedAndShakesTheVignette()
    {
        Play.Load("BasicScene");
        AlterTime alterTime = Play.Find("Timer").GetComponent<AlterTime>();
        Image box = Play.Find("Timer").GetComponent<Image>();
        Color initial = box.color;
        // Leaves just over 30 seconds, so a frame later the timer is red and the first shake is
        // logged; a second follows within 5.5 seconds.
        alterTime.SubtractTime(Play.TimeLeft - 30.01f);
        Play.Do("wait 0.02");
        Assert.Equal(Color.red, box.color);
        Assert.Equal(1, Shakes());
        Play.Do("wait 5.5");
        Assert.Equal(2, Shakes());

        // Below ten seconds the shakes come faster: three seconds bring the count to six to eight.
        alterTime.SubtractTime(Play.TimeLeft - 10);
        Play.Do("wait 3");
        Assert.InRange(Shakes(), 6, 8);

        // After AddTime the colour returns, a 0.01 s shake is logged, and no further full shakes
        // follow for six seconds.
        alterTime.AddTime();
        Play.Do("wait 0.02");
        Assert.Equal(initial, box.color);
        Assert.Contains("for 0.01 s", Play.Log);
        int shakes = Shakes();
        Play.Do("wait 6");
        Assert.Equal(shakes, Shakes());
    }

    [Fact]
    public void TheTutorialButtonTogglesItsMessage()
    {
        Play.Load("BasicScene");
        Assert.Null(Play.Find("TutorialMessage"));
        Play.Do("button Tutorial");
        Assert.NotNull(Play.Find("TutorialMessage"));
        Play.Do("button Tutorial");
        Assert.Null(Play.Find("TutorialMessage"));
    }

    [Fact]
    public void TheSquareGridStoresAValuePerCell()
    {
        // A 4 by 3 grid of 2-unit cells with its origin at x = 10: world x 17.9 gives (17.9 - 10)
        // / 2 = 3.95, so column 3, and z 0.5 gives row 0.
        Grid grid = new Grid(4, 3, new Vector3(10, 0, 0), 2f);
        grid.SetValue(1, 2, 5);
        grid.SetValue(new Vector3(17.9f, 0, 0.5f), 7);
        // (13, 5.5) gives (3 / 2, 5.5 / 2) = (1.5, 2.75), so cell (1, 2), which holds 5.
        Assert.Equal(5, grid.GetValue(new Vector3(13, 0, 5.5f)));
        Assert.Equal(7, grid.GetValue(3, 0));

        // Column 4 is past the width of 4, so the write is dropped; reads there or left of the
        // origin give -1, and a cell never written reads 0.
        grid.SetValue(4, 0, 9);
        Assert.Equal(-1, grid.GetValue(4, 0));
        Assert.Equal(-1, grid.GetValue(new Vector3(9.5f, 0, 1)));
        Assert.Equal(0, grid.GetValue(0, 0));
    }
}
