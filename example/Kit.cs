// What the editor does for a scene file: makes objects, adds components, sets their serialized
// fields (private ones too, by name) and wires UI events to the scripts' public methods.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Kit
{
    /// <summary>The project's audio mixer asset, shared by both scenes.</summary>
    public static readonly AudioMixer Mixer = new AudioMixer { name = "Mixer" };

    public static GameObject Make(string name, GameObject parent = null, bool active = true, float x = 0f, float z = 0f)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent?.transform;
        gameObject.transform.position = new Vector3(x, 0f, z);
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>Adds a component and sets its fields from name, value pairs.</summary>
    public static T Add<T>(GameObject gameObject, params object[] fields) where T : Component, new()
    {
        T component = gameObject.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            FieldInfo field = null;
            for (Type type = typeof(T); field == null; type = type.BaseType ?? throw new MissingFieldException(typeof(T).Name, (string)fields[i]))
            {
                field = type.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            field.SetValue(component, fields[i + 1]);
        }
        return component;
    }

    public static TMP_Text Text(string name, GameObject parent, string text = "", bool active = true)
    {
        return Add<TextMeshProUGUI>(Make(name, parent, active), "text", text);
    }

    public static TMP_InputField Input(string name, GameObject parent)
    {
        TMP_InputField input = Add<TMP_InputField>(Make(name, parent));
        input.gameObject.AddComponent<Outline>().enabled = false;
        return input;
    }

    public static Button Button(string name, GameObject parent, params UnityAction[] onClick)
    {
        Button button = Add<Button>(Make(name, parent));
        Array.ForEach(onClick, button.onClick.AddListener);
        return button;
    }

    public static Toggle Toggle(string name, GameObject parent)
    {
        return Add<Toggle>(Make(name, parent));
    }

    public static Image Image(string name, GameObject parent, string sprite = null, bool active = true)
    {
        return Add<Image>(Make(name, parent, active), "sprite", sprite == null ? null : Art(sprite));
    }

    /// <summary>Missing art: a named sprite with no pixels.</summary>
    public static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }

    /// <summary>The object tagged "Audio" with its two sources and named clips, in both scenes.</summary>
    public static AudioManager Audio()
    {
        GameObject gameObject = Make("Audio");
        gameObject.tag = "Audio";
        AudioManager audio = Add<AudioManager>(gameObject, "BGMusicSource", gameObject.AddComponent<AudioSource>(), "SFXSource", gameObject.AddComponent<AudioSource>());
        audio.BGMusicClip = Clip("BGMusicClip", 90);
        audio.BGMusicClip1 = Clip("BGMusicClip1", 95);
        audio.BGMusicClip2 = Clip("BGMusicClip2", 110);
        audio.BGMusicClip3 = Clip("BGMusicClip3", 120);
        audio.Walking = Clip("Walking", 0.3f);
        audio.LvlUpgrade = Clip("LvlUpgrade", 1);
        audio.LvlNotUpgrade = Clip("LvlNotUpgrade", 1);
        audio.Click = Clip("Click", 0.2f);
        audio.Chat = Clip("Chat", 1);
        audio.Buy = Clip("Buy", 0.5f);
        audio.NotBuy = Clip("NotBuy", 0.5f);
        return audio;
    }

    /// <summary>
    /// The settings menu of both scenes: MenuButton on an active object, its panel with the music
    /// and SFX sliders and the quality dropdown, and the buttons that open and close it.
    /// </summary>
    public static GameObject Settings(GameObject canvas, out MenuButton menu, out TMP_Dropdown quality, out Button open)
    {
        GameObject panel = Make("SettingsPanel", canvas, false);
        Slider music = Add<Slider>(Make("MusicSlider", panel), "minValue", 0.0001f);
        Slider sfx = Add<Slider>(Make("SFXSlider", panel), "minValue", 0.0001f);
        music.value = 1f;
        sfx.value = 1f;
        quality = Add<TMP_Dropdown>(Make("QualityDropdown", panel));
        menu = Add<MenuButton>(Make("Menu", canvas), "MainMenuPanel", panel, "audioMixer", Mixer, "musicSlider", music, "sfxSlider", sfx);
        MenuButton settings = menu;
        music.onValueChanged.AddListener(value => settings.SetMusicVolume());
        sfx.onValueChanged.AddListener(value => settings.SetSFXVolume());
        quality.onValueChanged.AddListener(settings.SetQuality);
        Button("CloseSettings", panel, settings.CloseSettings);
        open = Button("SettingsButton", canvas, settings.OpenSettings);
        Add<Graphics>(canvas, "graphicsDropdown", quality);
        return panel;
    }

    private static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
    }
}
