// The start: does the Unity player's part and no more. It registers what the scenes and prefabs hold
// (Home, Map, the Mirror Cake scene with its HUD and Step1), loads Home, runs frames and plays a short
// session as a child would: Play, the Map, the Mirror Cake, its first step. It prints what happens.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds each scene from code before its components run: parentless objects wait in sceneRoots and
/// only become active once every field and listener is in place. Main then drives frames and taps
/// by path and prints each scene change and each new sound.
/// </summary>
static class Program
{
    /// <summary>
    /// Holds the root objects of the scene being built. Obj adds each parentless object here
    /// already inactive, and Activate turns them all on and empties the list. Every Build method
    /// must therefore end with Activate, or its roots stay off and get switched on by the next
    /// build.
    /// </summary>
    static readonly List<GameObject> sceneRoots = new List<GameObject>();

    // an object of the scene being built: roots stay inactive until the scene is wired (as a loaded scene)
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent == null) { go.SetActive(false); sceneRoots.Add(go); }
        else go.transform.SetParent(parent, false);
        foreach (var t in components) go.AddComponent(t);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    // a UI button, its onClick joined as in the inspector
    static GameObject Btn(string name, Transform parent, float x, float y, UnityAction click = null)
    {
        // RectTransform is among the components so that the cast on the next line finds one.
        var go = Obj(name, parent, x, y, typeof(RectTransform), typeof(Image), typeof(Button));
        ((RectTransform)go.transform).sizeDelta = new Vector2(2, 1);
        // A click action is optional: the cake buttons on the Map are built with none.
        if (click != null) Engine.Wire(go.GetComponent<Button>().onClick, click);
        return go;
    }

    /// <summary>
    /// Roots are switched on only after all wiring is done, so a component meets its fields already
    /// filled when it first becomes active.
    /// </summary>
    static void Activate() { foreach (var go in sceneRoots) go.SetActive(true); sceneRoots.Clear(); }

    /// <summary>
    /// Every scene gets a root "Canvas" with a "ShopCanvas" child. BuildMirrorCake parents its
    /// buttons under ShopCanvas, and BasePopUp.Show looks for "/Canvas".
    /// </summary>
    static Transform Canvas()
    {
        var canvas = Obj("Canvas", null, 0, 0, typeof(RectTransform)).transform;
        Obj("ShopCanvas", canvas, 0, 0, typeof(RectTransform));
        return canvas;
    }

    static void BuildHome()
    {
        Canvas();
        var home = Obj("Home").AddComponent<Home>();
        home.exitBox = Obj("ExitBox", home.transform, 0, 0, typeof(ExitBox)).GetComponent<ExitBox>();
        home.exitBox.bg = Obj("bg", home.exitBox.transform).transform;
        home.exitBox.gameObject.SetActive(false);
        home.btnPlay = Btn("Play", home.transform, 0, -2, home.PlayAction);
        Obj("Particle", home.btnPlay.transform, 0, 0, typeof(Particle2DUGUI));
        home.Loading = Obj("Loading", home.transform, 0, 0, typeof(loading)).GetComponent<loading>();
        home.Loading.gameObject.SetActive(false);
        Btn("Store", home.transform, -4, -4, home.OnClickStore);
        Btn("RateUs", home.transform, 0, -4, home.OnClickRateus);
        Btn("Privacy", home.transform, 4, -4, home.OnClickPrivacy);
        Activate();
    }

    static void BuildMap()
    {
        Canvas();
        var map = Obj("Map").AddComponent<Map>();
        map.scrollRect = Obj("Scroll", map.transform, 0, 0, typeof(RectTransform)).transform;
        ((RectTransform)map.scrollRect).sizeDelta = new Vector2(15, 4);
        map.content = Obj("Content", map.scrollRect, 0, 0, typeof(RectTransform)).transform;
        ((RectTransform)map.content).sizeDelta = new Vector2(30, 4);
        map.itemsParent = Obj("Cakes", map.content);
        string[] cakes = { "MirrorCake", "RainbowShortcake", "StrawberryWatermelonCake", "UnicornBirthdayCake" };
        // The four cakes sit at x = -13.5, -10.5, -7.5 and -4.5 inside the 30-wide Content, each
        // with an inactive Particle child. The names give the path that Main taps,
        // "Map/Scroll/Content/Cakes/MirrorCake".
        for (int i = 0; i < cakes.Length; i++)
            Obj("Particle", Btn(cakes[i], map.itemsParent.transform, i * 3 - 13.5f, 0).transform).AddComponent<Particle2DUGUI>().gameObject.SetActive(false);
        map.Loading = Obj("Loading", map.transform, 0, 0, typeof(loading)).GetComponent<loading>();
        map.Loading.gameObject.SetActive(false);
        map.particleObj = Obj("Stars", map.transform, 0, 0, typeof(Particle2DSystem));
        map.HomeButton = Btn("Home", map.transform, -6.5f, 5, map.OnClickHomeBtn).GetComponent<Button>();
        Activate();
    }

    static void BuildMirrorCake()
    {
        var shop = Canvas().Find("ShopCanvas");
        var module = Obj("Module", null, 0, 0, typeof(MirrorCake.MirrorCake));
        var steps = Obj("Steps", module.transform);
        var step1 = Obj("Step1", steps.transform).AddComponent<MirrorCake.Step1>();
        step1.cake = Obj("cake", step1.transform, 0, 0, typeof(SpriteRenderer));
        step1._ingredients = new GameObject[3];
        for (int i = 0; i < step1._ingredients.Length; i++)
        {
            // Each ingredient starts 10 units left of Step1 with its CircleAngularAction off. When
            // enabled, that component reads radius 10 and angle atan2(0, -10) = π from this spot.
            step1._ingredients[i] = Obj(i.ToString(), step1.transform, -10, 0, typeof(SpriteRenderer), typeof(CircleAngularAction));
            step1._ingredients[i].GetComponent<CircleAngularAction>().enabled = false;
        }
        // The Play button is made inactive, and GameObject.Find skips inactive objects. Main's
        // wait on "Canvas/ShopCanvas/Play" therefore only succeeds once something shows it.
        step1.playBtn = Btn("Play", shop, 0, -4, step1.OnPlayBtn);
        step1.playBtn.SetActive(false);
        step1.gameObject.SetActive(false);
        var ui = Obj("HUD").AddComponent<ModuleUI>();
        ui.sceneName = "MirrorCake";
        ui.goStartStep = step1.gameObject;
        Obj("MenuBtn", shop, -6.5f, 5, typeof(RectTransform));
        ui.btnHome = (RectTransform)Btn("Home", shop, 6.5f, 5, ui.OnHomeBtnClick).transform;
        ui.btnNext = (RectTransform)Btn("Next", shop, 6.5f, -5, ui.OnNextButtonClick).transform;
        ui.btnNext.GetComponent<Image>().raycastTarget = false;
        Activate();
    }

    /// <summary>
    /// Each AudioSource is printed once. AudioManager destroys finished effects, so replaying the
    /// same effect makes a new source that is printed again.
    /// </summary>
    static readonly HashSet<AudioSource> heard = new HashSet<AudioSource>();
    /// <summary>
    /// Starts empty so the first Report prints the first scene.
    /// </summary>
    static string scene = "";

    // runs frames and prints the scene loads and the sounds asked for
    static void Run(float seconds)
    {
        // The small tolerance keeps rounding in the summed frame times from leaving t just under
        // the limit and running one extra frame.
        for (float t = 0; t < seconds - 1e-4f; t += Time.deltaTime)
        {
            Engine.Tick();
            Report();
        }
    }

    static void Report()
    {
        if (SceneManager.GetActiveScene().name != scene)
            Console.WriteLine($"[{Time.time,5:0.00}] scene loaded: {scene = SceneManager.GetActiveScene().name}");
        // AudioManager.Instance creates the manager if none exists yet.
        foreach (var s in AudioManager.Instance.GetComponentsInChildren<AudioSource>())
            if (heard.Add(s)) Console.WriteLine($"[{Time.time,5:0.00}] sound: {s.name}");
    }

    static void Press(string path)
    {
        Console.WriteLine($"[{Time.time,5:0.00}] > tap {path}");
        // Taps at the found object's world position. A path that finds nothing fails here on the
        // null object.
        Engine.Tap(GameObject.Find(path).transform.position);
        Report();
    }

    static void Main()
    {
        Engine.Reset(); // the saved preferences of earlier runs (Application.persistentDataPath)
        Engine.RegisterScene("Home", BuildHome);
        Engine.RegisterScene("Map", BuildMap);
        Engine.RegisterScene("MirrorCake", BuildMirrorCake);
        Engine.Prefab("Prefabs/Finger/finger", go => { go.AddComponent<SpriteRenderer>(); go.SetActive(false); });
        Engine.Prefab("Prefabs/ShopLock");

        Engine.LoadScene("Home");
        Run(1);
        Press("Home/Play");
        Run(4);
        Press("Map/Scroll/Content/Cakes/MirrorCake");
        Run(2);
        // Reports on every frame while waiting, and stops after 20 seconds even if the button
        // never shows.
        if (Engine.RunUntil(() => { Report(); return GameObject.Find("Canvas/ShopCanvas/Play") != null; }, 20))
            Console.WriteLine($"[{Time.time,5:0.00}] Step1: the ingredients have circled in, the Play button shows");
        Run(3);
        Console.WriteLine($"module: {ModuleManager.Instance.currentModule}, plays: {UIManager.instance.playCount}, errors: {Engine.errors.Count}");
    }
}
