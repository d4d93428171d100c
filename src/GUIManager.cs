/*
 * Hands out one instance of each interface panel through static properties that all go through
 * _get. _get keeps the instances in a static map keyed by component type. On the first request, or
 * once the kept instance has been destroyed, it loads the prefab named exactly like the type from
 * Resources, instantiates it and stores the component. Panels derived from PadBase are
 * instantiated inactive and the rest active. Instance is set in Awake, but the lookups never use
 * it, so panels can be fetched whether or not a GUIManager has woken.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The interface root: gives the one instance of each panel, created on first use from its prefab and kept.
/// </summary>
public class GUIManager : MonoBehaviour
{
    /// <summary>
    /// Set when a GUIManager object wakes; a later one replaces it.
    /// </summary>
    public static GUIManager Instance;

    /// <summary>
    /// The map is static, so kept panels outlive any one GUIManager. Unity's == treats a destroyed
    /// panel as null, which makes _get build it again.
    /// </summary>
    static readonly Dictionary<Type, Component> _panels = new Dictionary<Type, Component>();

    public TitleShow titleShow;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Reading any of these properties may load and instantiate a prefab, so the first read of each
    /// panel has that cost and side effect.
    /// </summary>
    public static Pad_MainGUI MainGUIPanel { get { return _get<Pad_MainGUI>(); } }

    public static Pad_CopyMap pad_CopyMap { get { return _get<Pad_CopyMap>(); } }

    public static ActivityHall ActivityHallPanel { get { return _get<ActivityHall>(); } }

    public static TaskPanel TaskPanel { get { return _get<TaskPanel>(); } }

    public static TeamScript Teampanel { get { return _get<TeamScript>(); } }

    public static pad_Wuxun WuxunPanel { get { return _get<pad_Wuxun>(); } }

    public static HeadsDisplay headsDisplay { get { return _get<HeadsDisplay>(); } }

    public static CrossServiceHall crossServiceHall { get { return _get<CrossServiceHall>(); } }

    public static ClanPanel ClanPanel { get { return _get<ClanPanel>(); } }

    public static BagPanel BagPanel { get { return _get<BagPanel>(); } }

    public static ForgePanel ForgePanel { get { return _get<ForgePanel>(); } }

    public static ComposePanel ComposePanel { get { return _get<ComposePanel>(); } }

    public static CloakConvertPanel CloakConvertPanel { get { return _get<CloakConvertPanel>(); } }

    public static EffectManager effectManager { get { return _get<EffectManager>(); } }

    public static ScriptEnter ScriptEnter { get { return _get<ScriptEnter>(); } }

    public static NpcPanel NpcPanel { get { return _get<NpcPanel>(); } }

    public static PadShop PadShop { get { return _get<PadShop>(); } }

    public static PlayerShopPanel PlayerShopPanel { get { return _get<PlayerShopPanel>(); } }

    public static TradPanel TradPanel { get { return _get<TradPanel>(); } }

    public static Pad_NewServerActive NewServerActive { get { return _get<Pad_NewServerActive>(); } }

    public static GetItmSuccessPanel GetItmSuccessPanel { get { return _get<GetItmSuccessPanel>(); } }

    public static SevenDays SevenDays { get { return _get<SevenDays>(); } }

    public static PadPlayCraps PadPlayCraps { get { return _get<PadPlayCraps>(); } }

    public static PadGiftBad PadGiftBad { get { return _get<PadGiftBad>(); } }

    public static LotteryPanel LotteryPanel { get { return _get<LotteryPanel>(); } }

    public static CbActPanel CbActPanel { get { return _get<CbActPanel>(); } }

    public static FestivalPanel FestivalPanel { get { return _get<FestivalPanel>(); } }

    public static GetTreasure GetTreasure { get { return _get<GetTreasure>(); } }

    public static pad_GetStronger pad_GetStronger { get { return _get<pad_GetStronger>(); } }

    public static FriendPanel FriendPanel { get { return _get<FriendPanel>(); } }

    public static chattingroomPanel chattingroomPanel { get { return _get<chattingroomPanel>(); } }

    public static MailPanel MailPanel { get { return _get<MailPanel>(); } }

    public static SystemPanel SystemPanel { get { return _get<SystemPanel>(); } }

    public static MarryPanel MarryPanel { get { return _get<MarryPanel>(); } }

    public static ChangeNamePanel ChangeNamePanel { get { return _get<ChangeNamePanel>(); } }

    public static PadRank PadRank { get { return _get<PadRank>(); } }

    public static SkillPanel SkillPanel { get { return _get<SkillPanel>(); } }

    public static PadCloak PadCloak { get { return _get<PadCloak>(); } }

    public static padXunshou padXunshou { get { return _get<padXunshou>(); } }

    public static padSheild padSheild { get { return _get<padSheild>(); } }

    public static TranferPad TranferPad { get { return _get<TranferPad>(); } }

    public static ExperiencePanel ExperiencePanel { get { return _get<ExperiencePanel>(); } }

    public static CopyEndPanel CopyEndPanel { get { return _get<CopyEndPanel>(); } }

    public static TeamConfirm TeamConfirm { get { return _get<TeamConfirm>(); } }

    public static TutorialPad TutorialPad { get { return _get<TutorialPad>(); } }

    static T _get<T>() where T : Component
    {
        Component panel;
        if (!_panels.TryGetValue(typeof(T), out panel) || panel == null)
        {
            // A panel's prefab is kept hidden: the panel wakes when it is first shown.
            GameObject prefab = Resources.Load<GameObject>(typeof(T).Name);
            // The active flag is set on the loaded asset before Instantiate, so the copy starts in
            // that state; a non-PadBase panel's Awake runs during Instantiate.
            prefab.SetActive(!typeof(PadBase).IsAssignableFrom(typeof(T)));
            GameObject go = UnityEngine.Object.Instantiate(prefab);
            // Naming the instance after the type drops the "(Clone)" suffix Unity adds.
            go.name = typeof(T).Name;
            panel = go.GetComponent<T>();
            _panels[typeof(T)] = panel;
        }
        // The cast always succeeds because each entry is stored under its own type.
        return (T)panel;
    }
}
