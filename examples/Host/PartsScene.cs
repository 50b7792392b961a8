using System.Globalization;
using UnityEngine;
using static HostScene;

/// <summary>
/// The small screen parts where the game shows them: the gameplay camera's settings on the main
/// camera, a random upsell phrase and a stretchable bar (two ends and a middle) on character
/// select, and the prize machine's sign, a strip of 32 strings whose animator's default state
/// shows strings 1 to 4, one a second.
/// </summary>
public static class PartsScene
{
    public static void Build(Game game)
    {
        RandomCameraPosition camera = MainCamera.Instance.gameObject.AddComponent<RandomCameraPosition>();
        camera.defaultPosition = new Vector3(0f, 4f, -6f);
        camera.min = new Vector3(-1f, 3f, -7f);
        camera.max = new Vector3(1f, 5f, -5f);
        camera.gameplayRotationOffset = Quaternion.Euler(20f, 0f, 0f);

        CharacterTurnTable table = game.characterTurnTable;
        RectTransform upsell = Child(table.topCanvasOffset, "Upsell");
        Text(upsell, "Text");
        upsell.gameObject.AddComponent<RandomStringOnEnable>();
        StretchableUIElement bar = Child(table.characterNameAndInfo, "NameBar").gameObject.AddComponent<StretchableUIElement>();
        bar.left = Child(bar.transform, "Left");
        bar.mid = Child(bar.transform, "Mid");
        bar.right = Child(bar.transform, "Right");
        bar.middleWidth = 4f;

        GameObject sign = Child(game.launcherMachine.transform, "PrizeSign").gameObject;
        sign.AddComponent<AnimationEvent>().skinnedMeshRenderer = sign.AddComponent<SkinnedMeshRenderer>();
        AnimationClip clip = new AnimationClip { name = "ShowString" };
        for (int i = 1; i <= 4; i++)
        {
            clip.AddEvent(i - 1f, "ShowString", i);
        }
        Animator.RegisterClip("ShowString", clip);
        // The animator starts its default state, as Unity's does.
        sign.AddComponent<Animator>().Play("ShowString");
    }

    /// <summary>
    /// The parts and the activity's board as shown: the camera's settings, the bar's ends and middle
    /// scale, the upsell phrase while character select is up, the sign's string, the board's texts.
    /// </summary>
    public static string State()
    {
        Game game = Game.Instance;
        RandomCameraPosition camera = MainCamera.Instance.GetComponent<RandomCameraPosition>();
        StretchableUIElement bar = game.characterTurnTable.GetComponentInChildren<StretchableUIElement>(true);
        RandomStringOnEnable upsell = game.characterTurnTable.GetComponentInChildren<RandomStringOnEnable>(true);
        AnimationEvent sign = game.launcherMachine.GetComponentInChildren<AnimationEvent>(true);
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        sign.skinnedMeshRenderer.GetPropertyBlock(block);
        Yodo1NewWorldEntrance board = Yodo1NewWorldEntrance.ActiveInstance;
        return string.Format(CultureInfo.InvariantCulture, "parts: camera={0} in {1}..{2} bar={3}..{4} x{5} upsell={6} sign={7} board={8} / {9}",
            camera.defaultPosition, camera.min, camera.max, bar.left.localPosition.x, bar.right.localPosition.x, bar.mid.localScale.x,
            upsell.gameObject.activeInHierarchy ? upsell.GetComponentInChildren<FontRenderer>().translationKey.Translation : "-",
            block.GetVector("_MainTex_ST").w * 32f, board != null ? board.title.ActualText : "-", board != null ? board.rewards.ActualText : "-");
    }
}
