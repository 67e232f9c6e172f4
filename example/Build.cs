// Helpers that the example's scenes and prefabs are composed with: what Unity's editor would hold as
// serialized scene files is built here in code. Art is a blank placeholder: one empty sprite and one silent clip.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pounce.Example
{
    static class Build
    {
        /// <summary>
        /// A 1×1 texture cut as a 1×1 rect with its pivot at Vector2.zero, so the sprite's origin
        /// is its bottom-left corner; every sprite made through MakeSprite and every spawn anchor
        /// in Levels.Frame share this one instance.
        /// </summary>
        public static readonly Sprite BlankSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        /// <summary>
        /// 22050 samples at 44100 Hz on one channel make half a second of audio, shared by
        /// MakeSound, MakeSoundPlayer and the mug's impact ranges.
        /// </summary>
        public static readonly AudioClip BlankClip = AudioClip.Create("blank", 22050, 1, 44100, false);
        /// <summary>
        /// The single mixer that Menus.OptionsMenu hands to each OptionsMenu it builds, both the
        /// main menu's and each level's.
        /// </summary>
        public static readonly AudioMixer Mixer = new AudioMixer("SFXVolume", "MusicVolume") { name = "Mixer" };
        /// <summary>
        /// AudioSources from MakeSound, SoundPlayers and the mug's impact ranges all route to this
        /// one group.
        /// </summary>
        public static readonly AudioMixerGroup SfxGroup = new AudioMixerGroup("SFX");

        /// <summary>
        /// The x and y become a local position, so under a parent they are an offset from it and
        /// without one they are a world position.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            var go = new GameObject(name);
            // worldPositionStays is false, so parenting adds no compensating offset and the
            // localPosition set next is the object's only placement.
            if (parent != null)
                go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        public static GameObject Ui(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            // UI objects need a RectTransform instead of a plain Transform, so it is requested at
            // creation; the same x and y then go to both the anchored and the local position.
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
                go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
            go.transform.localPosition = new Vector3(x, y, 0f);
            return go;
        }

        /// <summary>
        /// Every builder here goes through this extension: the setup callback runs at once, right
        /// after AddComponent, so a lambda that reads a loop variable sees its current value, and
        /// the returned component lets calls chain.
        /// </summary>
        public static T Add<T>(this GameObject go, Action<T> setup = null) where T : Component
        {
            T component = go.AddComponent<T>();
            setup?.Invoke(component);
            return component;
        }

        public static TextMeshProUGUI UiText(string name, Transform parent, string text, float x = 0f, float y = 0f)
        {
            return Ui(name, parent, x, y).Add<TextMeshProUGUI>(t => t.text = text);
        }

        public static TextMeshPro WorldText(string name, Transform parent, string text, float x = 0f, float y = 0f)
        {
            return Go(name, parent, x, y).Add<TextMeshPro>(t => t.text = text);
        }

        /// <summary>
        /// The label is a child TextMeshProUGUI that callers later reach with
        /// GetComponentInChildren; the click listener is optional, so a caller can wire the button
        /// afterwards.
        /// </summary>
        public static Button MakeButton(string name, Transform parent, string label, UnityAction onClick = null)
        {
            GameObject go = Ui(name, parent);
            Button button = go.Add<Button>();
            UiText("Label", go.transform, label);
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>
        /// The tag is set before the renderer is added; the default keeps the tag a new object
        /// already has.
        /// </summary>
        public static SpriteRenderer MakeSprite(string name, Transform parent, float x = 0f, float y = 0f, string tag = "Untagged")
        {
            GameObject go = Go(name, parent, x, y);
            go.tag = tag;
            return go.Add<SpriteRenderer>(s => s.sprite = BlankSprite);
        }

        public static AudioSource MakeSound(string name, Transform parent = null)
        {
            return Go(name, parent).Add<AudioSource>(a => { a.clip = BlankClip; a.outputAudioMixerGroup = SfxGroup; });
        }

        public static SoundPlayer MakeSoundPlayer(string name, Transform parent)
        {
            return Go(name, parent).Add<SoundPlayer>(s => { s.clips = new[] { BlankClip }; s.mixerGroup = SfxGroup; });
        }

        // a static, solid block that cats stand and stick on
        public static GameObject Block(string name, Transform parent, float x, float y, float width, float height, string layer = Layers.FLOOR,
            SurfaceMaterialType material = SurfaceMaterialType.Wood)
        {
            // Width and height become the box collider's x and y size at a depth of 1, centred on
            // x, y: a block 1 high at y -5 spans -5.5 to -4.5.
            GameObject go = Go(name, parent, x, y);
            go.layer = LayerMask.NameToLayer(layer);
            go.Add<BoxCollider>(b => b.size = new Vector3(width, height, 1f));
            go.Add<Surface>(s => s.surfaceMaterialType = material);
            // The sprite child keeps unit scale; only the collider takes the block's size.
            MakeSprite("Sprite", go.transform);
            return go;
        }

        public static Rigidbody Body(this GameObject go, float mass = 1f, float drag = 0f, bool kinematic = false, bool gravity = true)
        {
            return go.Add<Rigidbody>(r => { r.mass = mass; r.drag = drag; r.isKinematic = kinematic; r.useGravity = gravity; });
        }

        public static SphereCollider Sphere(this GameObject go, float radius, bool trigger = false)
        {
            return go.Add<SphereCollider>(c => { c.radius = radius; c.isTrigger = trigger; });
        }

        public static BoxCollider Box(this GameObject go, float width, float height, bool trigger = false)
        {
            return go.Add<BoxCollider>(c => { c.size = new Vector3(width, height, 1f); c.isTrigger = trigger; });
        }

        /// <summary>
        /// Locks all three linear axes and rotation about x and y, leaving only rotation about z as
        /// the caller asks (Locked, Limited or Free); with a null connectedBody the joint holds the
        /// object to the world.
        /// </summary>
        public static ConfigurableJoint Joint(this GameObject go, Rigidbody connectedBody, ConfigurableJointMotion angularZ = ConfigurableJointMotion.Locked)
        {
            return go.Add<ConfigurableJoint>(j =>
            {
                j.connectedBody = connectedBody;
                j.xMotion = j.yMotion = j.zMotion = ConfigurableJointMotion.Locked;
                j.angularXMotion = j.angularYMotion = ConfigurableJointMotion.Locked;
                j.angularZMotion = angularZ;
                // JointDrive is a struct, so it is copied, edited and assigned back to the x, y
                // and angular-YZ drives; editing j.xDrive in place would change nothing.
                JointDrive drive = j.xDrive;
                drive.positionSpring = 500f;
                drive.positionDamper = 10f;
                drive.maximumForce = 1000f;
                j.xDrive = j.yDrive = j.angularYZDrive = drive;
            });
        }

        /// <summary>
        /// 44100 × 90 samples at 44100 Hz give 90 seconds of silence, looped at volume 0.6, with a
        /// MusicPlayer on the same object.
        /// </summary>
        public static void Music(string name)
        {
            GameObject go = Go(name);
            go.Add<AudioSource>(a => { a.clip = AudioClip.Create(name, 44100 * 90, 1, 44100, false); a.volume = 0.6f; a.loop = true; });
            go.Add<MusicPlayer>();
        }

        /// <summary>
        /// Levels.Frame and Menus.MainMenu pass false and get no StandaloneInputModule; navigation
        /// switches sendNavigationEvents on or off.
        /// </summary>
        public static EventSystem MakeEventSystem(bool inputModule, bool navigation = true)
        {
            GameObject go = Go("EventSystem");
            EventSystem eventSystem = go.Add<EventSystem>(e => e.sendNavigationEvents = navigation);
            if (inputModule)
                go.Add<StandaloneInputModule>();
            return eventSystem;
        }

        public static Camera MakeCamera(Transform parent = null)
        {
            GameObject go = Go("Main Camera", parent, 0f, 0f);
            go.tag = Tags.MAIN_CAMERA;
            // The z of -10 replaces the zero position Go set and puts the camera in front of the z
            // = 0 plane that every block and sprite here lies on.
            go.transform.localPosition = new Vector3(0f, 0f, -10f);
            // A half-height of 5.5 shows y from -5.5 to 5.5, down to the bottom of the room's
            // floor.
            return go.Add<Camera>(c => c.orthographicSize = 5.5f);
        }
    }
}
