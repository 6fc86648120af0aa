using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;

public class UpdateControl : MonoBehaviour
{
    public ControlledMonoBehaviour[] sripts;

    // Needed for initialization after loading new scene
    void Start()
    {
        //When leaving the game paused the pause window is gone, but the game is also still paused. So if you start a new run game is still paused. Hotfixed
        MMPersistentSingleton<GameManager>.Instance.Paused = false;//needed because it's hotfixed in pause and when just starting the game for some reason it calls start of updatecontrol before the awake of pause script...
        // Array order sets the order of initialisation and of updates each frame.
        for (int i = 0; i < sripts.Length; i++)
        {
            sripts[i].ControlledStart();
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < sripts.Length; i++)
        {
            sripts[i].ControlledUpdate();
        }
    }
}
