/*
 * Entry point that, on Start, gets the TutorialManager framework and starts its tutorial.
 */
using SyreVik.Framework;
using UnityEngine;

public class TalkTestEntryPoint : BaseEntryPoint
{
    private void Start()
    {
        var manager = GameManager.GetFramework<TutorialManager>();
        manager.StartTutorial();
    }
}
