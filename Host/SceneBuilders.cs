// The scenes, built in code: each builder creates the objects that scene holds for the game's code to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static partial class SceneBuilders
    {
        // Menus_XPlatform: the menu camera and the persistent services.
        public static void BuildMenus()
        {
            Debug.Log("Scene " + Scenes.MenuSceneName + " started");
            CreateCamera("Main Camera");
            CreateDatabaseManager();
            BuildMenuServices();
            CreateServices();
            // A TeamManager kept from an earlier load is reused, not doubled.
            if (!TeamManager.HasInstance)
            {
                CreateTeamManager();   // persistent, with its two teams
            }
            CreateMenus();   // after the TeamManager, which the quick match's screen asks for its teams
        }

        // The start's persistent objects: the language loader and, in the persistent handler group, the sound manager
        // with the menu sounds, the loading screen and the application tunnel. A second group (the menu scene loaded
        // again) destroys itself with all it holds.
        public static void BuildMenuServices()
        {
            new GameObject("LanguageLoader").AddComponent<LanguageLoader>();

            GameObject group = new GameObject("HandlerGroupPersistent");
            // Inactive while filled, so HandlerGroupPersistent and its children wake at
            // SetActive(true) below with every child already in place.
            group.SetActive(false);
            group.AddComponent<HandlerGroupPersistent>();
            AddChild(group, "SoundManager").AddComponent<SoundManager>();
            MenuSounds menuSounds = AddChild(group, "MenuSounds").AddComponent<MenuSounds>();
            // One sound per ESound value, named after it. Enum.GetValues orders by value, so with
            // values 0, 1, 2… each value's sound sits at its own index.
            menuSounds.m_sounds = Array.ConvertAll((MenuSounds.ESound[])Enum.GetValues(typeof(MenuSounds.ESound)), sound => CreateSound(menuSounds.gameObject, sound.ToString()));
            menuSounds.m_buttonSounds = new[] { CreateSound(menuSounds.gameObject, "button") };
            LoadingScene loadingScene = AddChild(group, "LoadingScene").AddComponent<LoadingScene>();
            loadingScene.m_label = AddChild(loadingScene.gameObject, "Label").AddComponent<UILabel>();
            AddChild(group, "ApplicationTunnel").AddComponent<ApplicationTunnel>();
            group.SetActive(true);
        }

        // A sound of half a second (the stand-in's clips hold no samples).
        private static PlayableSoundObject CreateSound(GameObject parent, string name)
        {
            PlayableSoundObject sound = AddChild(parent, name).AddComponent<PlayableSoundObject>();
            // 22050 samples, one channel, at 44100 Hz: 22050 / 44100 = 0.5 s.
            sound.m_audioClip = AudioClip.Create(name, 22050, 1, 44100, false);
            return sound;
        }

        private static GameObject AddChild(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            // Setting parent keeps the world position (the origin), so under a parent away from
            // the origin the child does not sit on the parent. Set localPosition afterwards where
            // that matters.
            go.transform.parent = parent.transform;
            return go;
        }

        // The DatabaseManager with its three databases (SceneBuilders.Database.cs).
        static partial void CreateDatabaseManager();

        // The outside services (SceneBuilders.Services.cs).
        static partial void CreateServices();

        // The MenuHandler and its screens (SceneBuilders.Menus.cs).
        static partial void CreateMenus();

        // Game_XPlatform: the match camera and the match objects.
        public static void BuildGame()
        {
            CreateCamera("Main Camera");
            BuildMatch();
        }

        // The match's objects (SceneBuilders.Match.cs).
        static partial void BuildMatch();

        public static Camera CreateCamera(string name)
        {
            GameObject go = new GameObject(name);
            // Camera.main finds the camera only by this tag.
            go.tag = "MainCamera";
            // Ten units back and looking along +z, so objects at z = 0 lie in front of it.
            go.transform.position = new Vector3(0f, 0f, -10f);
            return go.AddComponent<Camera>();
        }

        // Labels a HUD list holds (players and bench of a team).
        private const int ListLabels = 18;

        // Gives a behaviour the widgets its scene object holds: each unset object, component or list field gets a child
        // of its own, so the code finds what it draws into. The HUD's lists of labels get ListLabels of them, its other
        // lists and arrays none; a screen's (screen) private [SerializeField] fields are wired too, each empty list or
        // array gets one item, and another screen (a Menu) is never one of its widgets.
        private static void Wire(MonoBehaviour behaviour, int depth, bool screen = false)
        {
            // Walks each class from the behaviour's own type up to MonoBehaviour. With
            // DeclaredOnly, every field is seen once, and a base class's private fields, which
            // GetFields on a derived type leaves out, are reached too.
            for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(behaviour);
                    // Skipped: a non-public field, unless it is a screen's [SerializeField]; any
                    // [NonSerialized] field; and a field already set, except a screen's empty list
                    // or array, which is refilled. A value-type field is never null, so it is
                    // always skipped.
                    if (!field.IsPublic && !(screen && field.IsDefined(typeof(SerializeField), false)) || field.IsDefined(typeof(NonSerializedAttribute), false)
                        || value != null && !(screen && value is IList && ((IList)value).Count == 0))
                    {
                        continue;
                    }
                    Type fieldType = field.FieldType;
                    // Only arrays and List<T> count as lists. Other collections take the
                    // single-widget branch and get nothing.
                    if (fieldType.IsArray || fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        Type item = fieldType.IsArray ? fieldType.GetElementType() : fieldType.GetGenericArguments()[0];
                        List<object> items = new List<object>();
                        // The loop's condition is the filter. Only a HUD's (not a screen's)
                        // List<UILabel> gets labels, named after the field with 0 to 17 appended.
                        // A UILabel[] stays empty.
                        for (int i = 0; !screen && item == typeof(UILabel) && !fieldType.IsArray && i < ListLabels; i++)
                        {
                            items.Add(AddChild(behaviour.gameObject, field.Name + i).AddComponent<UILabel>());
                        }
                        // A screen's list gets one widget. An item type that is no widget, such as
                        // a string or a Menu, leaves the list empty.
                        object widget = screen ? Widget(behaviour, field.Name, item, depth, true) : null;
                        if (widget != null)
                        {
                            items.Add(widget);
                        }
                        // An array is sized to the item count; a List<T> is made through its
                        // parameterless constructor.
                        IList list = fieldType.IsArray ? Array.CreateInstance(item, items.Count) : (IList)Activator.CreateInstance(fieldType);
                        for (int i = 0; i < items.Count; i++)
                        {
                            if (fieldType.IsArray) list[i] = items[i]; else list.Add(items[i]);
                        }
                        field.SetValue(behaviour, list);
                    }
                    else
                    {
                        // Where Widget gives null, the field keeps its value.
                        object widget = Widget(behaviour, field.Name, fieldType, depth, screen);
                        if (widget != null)
                        {
                            field.SetValue(behaviour, widget);
                        }
                    }
                }
            }
        }

        // A child of the behaviour's object holding one widget of the type (an object, a transform, a component wired in
        // turn while depth lasts), or null where the type is no widget.
        private static object Widget(MonoBehaviour behaviour, string name, Type type, int depth, bool screen)
        {
            // GameObject and Transform fields get a child even at depth 0. A component needs depth
            // above 0 and a concrete type, and on a screen it must not be a Menu.
            if (type != typeof(GameObject) && type != typeof(Transform)
                && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || depth <= 0 || screen && typeof(Menu).IsAssignableFrom(type)))
            {
                return null;
            }
            GameObject child = AddChild(behaviour.gameObject, name);
            if (type == typeof(GameObject))
            {
                return child;
            }
            if (type == typeof(Transform))
            {
                return child.transform;
            }
            Component component = child.AddComponent(type);
            if (component is MonoBehaviour)
            {
                // One less depth at each level ends the nesting, even for a type that holds its
                // own type. Wired with 2, a behaviour's component widgets are wired with 1, and
                // theirs with 0. At 0, component fields stay empty, while object and transform
                // fields are still filled.
                Wire((MonoBehaviour)component, depth - 1, screen);
            }
            return component;
        }
    }
}
