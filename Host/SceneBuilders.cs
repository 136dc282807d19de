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
            CreateMenus();
            if (!TeamManager.HasInstance)
            {
                CreateTeamManager();   // persistent, with its two teams
            }
        }

        // The start's persistent objects: the language loader and, in the persistent handler group, the sound manager
        // with the menu sounds, the loading screen and the application tunnel. A second group (the menu scene loaded
        // again) destroys itself with all it holds.
        public static void BuildMenuServices()
        {
            new GameObject("LanguageLoader").AddComponent<LanguageLoader>();

            GameObject group = new GameObject("HandlerGroupPersistent");
            group.SetActive(false);
            group.AddComponent<HandlerGroupPersistent>();
            AddChild(group, "SoundManager").AddComponent<SoundManager>();
            MenuSounds menuSounds = AddChild(group, "MenuSounds").AddComponent<MenuSounds>();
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
            sound.m_audioClip = AudioClip.Create(name, 22050, 1, 44100, false);
            return sound;
        }

        private static GameObject AddChild(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        // The DatabaseManager with its three databases (SceneBuilders.Database.cs).
        static partial void CreateDatabaseManager();

        // The outside services (SceneBuilders.Services.cs).
        static partial void CreateServices();

        // The MenuHandler and its main menu (SceneBuilders.Menus.cs).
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
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 0f, -10f);
            return go.AddComponent<Camera>();
        }

        // Labels a HUD list holds (players and bench of a team).
        private const int ListLabels = 18;

        // Gives a HUD behaviour the widgets its scene object holds: each unset object, component or list field gets
        // a child of its own (lists of labels get ListLabels of them), so the code finds what it draws into.
        private static void Wire(MonoBehaviour behaviour, int depth)
        {
            for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(behaviour) != null || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    Type fieldType = field.FieldType;
                    GameObject child;
                    if (fieldType == typeof(GameObject))
                    {
                        field.SetValue(behaviour, AddChild(behaviour.gameObject, field.Name));
                    }
                    else if (fieldType == typeof(Transform))
                    {
                        field.SetValue(behaviour, AddChild(behaviour.gameObject, field.Name).transform);
                    }
                    else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && depth > 0)
                    {
                        child = AddChild(behaviour.gameObject, field.Name);
                        Component component = child.AddComponent(fieldType);
                        field.SetValue(behaviour, component);
                        if (component is MonoBehaviour)
                        {
                            Wire((MonoBehaviour)component, depth - 1);
                        }
                    }
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList list = (IList)Activator.CreateInstance(fieldType);
                        Type item = fieldType.GetGenericArguments()[0];
                        if (item == typeof(UILabel))
                        {
                            for (int i = 0; i < ListLabels; i++)
                            {
                                list.Add(AddChild(behaviour.gameObject, field.Name + i).AddComponent<UILabel>());
                            }
                        }
                        field.SetValue(behaviour, list);
                    }
                    else if (fieldType.IsArray)
                    {
                        field.SetValue(behaviour, Array.CreateInstance(fieldType.GetElementType(), 0));
                    }
                }
            }
        }
    }
}
