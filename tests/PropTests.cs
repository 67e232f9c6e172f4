using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Pounce.Tests.Harness;

namespace Pounce.Tests
{
    // the level props and effects, each level's in one test (a local game: player 0 on pad 1, player 1 on the
    // keyboard), and the debug panels
    public class PropTests
    {
        /// <summary>
        /// Only sources that are playing, matched by object name.
        /// </summary>
        static IEnumerable<AudioSource> Sounds(string name) => Object.FindObjectsOfType<AudioSource>().Where(a => a.name == name && a.isPlaying);

        static void Play(string level)
        {
            RoundTests.Join(2, level: level);
            // 3.6 s covers the start of the round before the props are checked.
            Run("wait 3.6");
        }

        [Fact]
        public void Kitchen()
        {
            Play("Kitchen");
            Cat cat = CatOf(1);
            Transform camera = Find<CameraController>().transform;
            Assert.True(camera.position.x < -2f);

            // the keyboard cat walks along the counter and knocks the mug onto the floor: the mug's impact sound and
            // the cat's footsteps play, the cat is counted
            var impacts = new List<float>();
            var steps = new List<float>();
            // D is held for 1.5 s, and the sound volumes are sampled every 0.05 s.
            Run("hold D");
            for (int i = 0; i < 30; i++)
            {
                Run("wait 0.05");
                impacts.AddRange(Sounds("_ImpactSoundObject").Select(a => a.volume));
                steps.AddRange(Sounds("_SoundObject").Select(a => a.volume));
            }
            Run("release D");
            Assert.True(Find<FloorObjectTracker>().hasHitFloor);
            Assert.Equal(1, cat.localPlayer.playerStats.numItemsKnockedOnFloor);
            Assert.Equal(0, CatOf(0).localPlayer.playerStats.numItemsKnockedOnFloor);
            // Impact volumes stay between 0.2 and 1, footsteps between 0.5 and 1.
            Assert.True(impacts.Count > 0 && impacts.All(v => v >= 0.2f && v <= 1f));
            Assert.True(steps.Count > 0 && steps.All(v => v >= 0.5f && v <= 1f));

            // the cats' parts follow their bodies: shadow offset, legs between hip and foot, tail line on its joints;
            // a cat standing still keeps its place (its colliders ignore each other)
            Transform shadow = cat.GetComponentInChildren<ShadowTransform>().transform;
            // The shadow sits 0.03 right of and 0.015 below its parent.
            Assert.Equal(shadow.parent.position + new Vector3(0.03f, -0.015f, 0f), shadow.position);
            LegRenderer leg = cat.GetComponentInChildren<LegRenderer>();
            // The leg sprite sits halfway between the hip and its target.
            Assert.Equal(Vector3.Lerp(leg.transform.position, leg.target.position, 0.5f), leg.sprite.transform.position);
            JointLineRenderer tail = cat.GetComponentInChildren<JointLineRenderer>();
            Assert.Equal(tail.joints[2].transform.position, tail.GetComponent<LineRenderer>().GetPosition(2));
            // The pad cat, left alone, stays at x = −6.
            Assert.Equal(-6f, CatOf(0).body.transform.position.x, 2);

            // the stove's flames take turns, its steam grows and starts again, the cupboard door swings every 2 s
            GameObject[] flames = Find<CycleGameObjects>().gameObjects;
            Transform steam = Find<ScaleTween>().transform;
            ConfigurableJoint door = Find<Oscillator>().GetComponent<ConfigurableJoint>();
            var lit = new HashSet<int>();
            var scales = new List<float>();
            var swings = new HashSet<float>();
            // 2.5 s of samples: exactly one flame is lit at a time and all three take a turn. The
            // steam peaks before its last low, which shows it has restarted. The door targets only
            // 0° and 40°.
            for (int i = 0; i < 25; i++)
            {
                Run("wait 0.1");
                Assert.Single(flames, f => f.activeSelf);
                lit.Add(System.Array.FindIndex(flames, f => f.activeSelf));
                scales.Add(steam.localScale.x);
                swings.Add((float)System.Math.Round(door.targetRotation.eulerAngles.z));
            }
            Assert.Equal(3, lit.Count);
            Assert.True(scales.Max() > 0.9f && scales.Min() < 0.1f && scales.IndexOf(scales.Max()) < scales.LastIndexOf(scales.Min()));
            Assert.Equal(new HashSet<float> { 0f, 40f }, swings);
        }

        [Fact]
        public void Kitchen2()
        {
            Play("Kitchen_2");
            AudioSource music = MusicPlayer.MusicPlayerAudioSource;
            // The music plays at 0.6. Ctrl+M mutes it to 0.
            Assert.True(music.isPlaying && music.volume == 0.6f);
            Run("hold LeftControl\npress M");
            Assert.Equal(0f, music.volume);

            // the tap drips pooled drops, recycled after their second; the cereal box drops three pieces, from 2 s
            Transform pool = Object.FindObjectsOfType<Transform>().First(t => t.name == "[Object Pool] WaterDrop");
            PoolableObject[] drops = Object.FindObjectsOfType<PoolableObject>();
            // At most six pooled drops, at least three active, all below y = −1.5.
            Assert.True(pool.childCount <= 6 && drops.Length >= 3 && drops.All(d => d.isActive && d.transform.position.y < -1.5f));
            int Cereal() => Object.FindObjectsOfType<Rigidbody>().Count(r => r.name == "Cereal(Clone)");
            // Two cereal pieces at the start, a third 2 s later.
            Assert.Equal(2, Cereal());
            Run("wait 2");
            Assert.Equal(3, Cereal());

            // a cat in the sink floats with the water's drag, and gets its own back on leaving it
            Rigidbody body = CatOf(1).body;
            // At (2, −4) the cat is in the sink: drag 3 and no gravity. At (4, −4) it is out
            // again: drag 1 and gravity back.
            body.transform.position = new Vector3(2f, -4f, 0f);
            Run("wait 0.05");
            Assert.True(body.drag == 3f && !body.useGravity);
            body.transform.position = new Vector3(4f, -4f, 0f);
            Run("wait 0.05");
            Assert.True(body.drag == 1f && body.useGravity);

            // one music source across scenes; Ctrl+M again unmutes it
            Run("press M\nrelease LeftControl\nload Kitchen\nwait 0.1");
            Assert.Same(music, MusicPlayer.MusicPlayerAudioSource);
            Assert.True(music.isPlaying && music.volume == 0.6f);
            Assert.Single(Object.FindObjectsOfType<AudioSource>(), a => a.name == "_MusicPlayerAudioSource");

            // a sound played late, and slowed, keeps its object till it has played to its end
            var playing = Object.FindObjectsOfType<AudioSource>();
            CatOf(1).jumpSoundPlayer.PlaySound(Vector3.zero, 1f, 0.8f, 0.3f);
            AudioSource late = Object.FindObjectsOfType<AudioSource>().Single(a => a.name == "_SoundObject" && !playing.Contains(a));
            // 0.85 s after the call the late sound's object still exists and is still playing.
            Run("wait 0.85");
            Assert.True(late != null && late.isPlaying);
        }

        [Fact]
        public void Garage()
        {
            Play("Garage");
            Dog dog = Find<Dog>();
            GarageCar car = Find<GarageCar>();
            Rigidbody cat = CatOf(1).body, padCat = CatOf(0).body;
            // The dog starts left of x = −2.5.
            Assert.True(dog.transform.position.x < -2.5f);

            // the dog has run under the nearest cat (the pad's), which lands on it and is pushed up; with the cat above it
            // the dog jumps, tumbles and slips its leash; its jaw flaps all along
            float catRise = 0f, dogRise = 0f;
            var jaw = new HashSet<float>();
            for (int i = 0; i < 10; i++)
            {
                Run("wait 0.1");
                catRise = Mathf.Max(catRise, padCat.velocity.y);
                dogRise = Mathf.Max(dogRise, dog.mainBodySegment.velocity.y);
                jaw.Add(dog.jawJoint.targetRotation.eulerAngles.z);
            }
            // Both rise faster than 1 per second, and the jaw shows more than five angles in ten
            // samples.
            Assert.True(catRise > 1f && dogRise > 1f && jaw.Count > 5);
            // The leash is a ConfigurableJoint on the dog, and slipping it removes the joint.
            Assert.Null(dog.GetComponent<ConfigurableJoint>());

            // after the countdown the car opens its bonnet, then lets its reverse drive go; a cat pushes it along and
            // its wheel turns
            Assert.Equal(ConfigurableJointMotion.Limited, car.bonnetStandJoint.angularZMotion);
            Assert.Equal(ConfigurableJointMotion.Limited, car.bonnetJoint.angularZMotion);
            Assert.Equal(0f, car.carReverseJoint.xDrive.maximumForce);
            // The cat starts at (2.6, −4) and pushes for 2 s.
            cat.transform.position = new Vector3(2.6f, -4f, 0f);
            Run("hold D\nwait 2\nrelease D");
            Assert.Equal(car.carReverseForce, car.carReverseJoint.xDrive.maximumForce);
            // The car body is frozen in Y, so the push only moves it sideways.
            Assert.True((car.carBody.constraints & RigidbodyConstraints.FreezePositionY) != 0);
            Assert.True(car.transform.position.x > 5f && car.wheel.eulerAngles.z > 180f);

            // the cat that the dog runs to, on its left, is destroyed (as when its player leaves): the dog finds the
            // cats again and turns to the other one, on its right
            Cat gone = CatOf(0);
            // Puts the pad cat above the dog, a little to its left, just before destroying it.
            gone.body.transform.position = dog.mainBodySegment.position + new Vector3(-0.2f, 1.2f, 0f);
            Run("wait 0.02");
            float dogX = dog.mainBodySegment.position.x;
            Object.Destroy(gone.gameObject);
            Run("wait 1");
            Assert.True(dog.mainBodySegment.position.x > dogX);
        }

        [Fact]
        public void DebugPanels()
        {
            Play("Kitchen");
            // Tab shows the debug panels, and screen prints their text on lines starting with
            // gui:. A second Tab hides them.
            Run("press Tab\nwait 0.1\nscreen");
            Assert.True(Printed("gui: PHOTON DEBUGGING: /  Is connected to Photon? True (OFFLINE MODE) /  Current Room: Local Game Room"));
            Assert.True(Printed("gui: FISH STATS: / isGrabbed: False"));
            Output.Clear();
            Run("press Tab\nwait 0.1\nscreen");
            Assert.False(Printed("gui:"));
        }
    }
}
