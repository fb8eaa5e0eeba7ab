/*
 * Checks the sound bank. The bank finds AudioSources by their object names and controls them by
 * name, has a mute-all switch, and supports random sets that avoid repeating the last pick. The
 * music player loads one clip from resources and survives scene loads as a single instance. The
 * Sound helper creates four named sources before the bank wakes, which is why the bank reports
 * exactly four names.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SoundTests : EngineTest
{
    static NoSound Sound(params NoSound.RandomSourceDefinition[] sets)
    {
        foreach (string name in new[] { "Jump", "Hit0", "Hit1", "Hit2" })
            new GameObject(name).AddComponent<AudioSource>();
        return Inspector.AddAsleep<NoSound>("Sound", s => Inspector.Set(s, "mRandomSourceDefinitions", sets));
    }

    [Fact]
    public void SoundsPlayStopPauseAndTakePitchAndVolumeByName()
    {
        NoSound sound = Sound();
        AudioSource jump = sound.GetAudioSource("Jump");
        // The float argument sets pitch. The Vector3 overload moves the source's transform before
        // playing.
        sound.Play("Jump", 1.5f);
        Assert.True(jump.isPlaying);
        Assert.Equal(1.5f, jump.pitch);
        sound.Pause("Jump");
        Assert.False(jump.isPlaying);
        sound.Play("Jump", new Vector3(1, 2, 3));
        Assert.Equal(new Vector3(1, 2, 3), sound.GetTransform("Jump").position);
        sound.Stop("Jump");
        Assert.False(jump.isPlaying);
        sound.SetVolume("Jump", 0.3f);
        sound.Pitch("Jump", 0.5f);
        Assert.Equal(0.3f, jump.volume);
        Assert.Equal(0.5f, jump.pitch);
        sound.Mute("Jump");
        Assert.True(jump.mute);
        sound.UnMute("Jump");
        Assert.False(jump.mute);

        // Play ignores an unknown name and GetAudioSource returns null for it, but Stop throws
        // KeyNotFoundException, so stopping by name needs a known name.
        sound.Play("Nothing");
        Assert.Null(sound.GetAudioSource("Nothing"));
        Assert.Throws<KeyNotFoundException>(() => sound.Stop("Nothing"));
        Assert.Equal(4, sound.audioSourceNames.Length);

        AudioSource added = new GameObject("Added").AddComponent<AudioSource>();
        // A source added later is controlled by its object name like the others.
        sound.AddAudioSource(added);
        sound.Play("Added", new Vector3(4, 5, 6));
        Assert.True(added.isPlaying && added.transform.position == new Vector3(4, 5, 6));
    }

    [Fact]
    public void MutingStopsEverythingAndBlocksPlayUntilUnmuted()
    {
        NoSound sound = Sound();
        sound.Play("Jump");
        // Mute without a name stops what is playing and keeps Play silent until UnMute.
        sound.Mute();
        Assert.False(sound.GetAudioSource("Jump").isPlaying);
        sound.Play("Jump");
        Assert.False(sound.GetAudioSource("Jump").isPlaying);
        sound.UnMute();
        sound.Play("Jump");
        Assert.True(sound.GetAudioSource("Jump").isPlaying);
    }

    [Fact]
    public void ARandomSetNeverRepeatsItsLastPickUnlessRepeatable()
    {
        var hit = new NoSound.RandomSourceDefinition { mKey = "Hit", mAudioSourceNames = new[] { "Hit0", "Hit1", "Hit2" } };
        var lone = new NoSound.RandomSourceDefinition { mKey = "Lone", mAudioSourceNames = new[] { "Jump" } };
        NoSound sound = Sound(hit, lone);
        string last = null;
        // Thirty plays in a row never pick the previous source. mLastIndex shows which of the
        // three sources was chosen.
        for (int i = 0; i < 30; i++)
        {
            sound.Play("Hit");
            string playing = hit.mAudioSourceNames[hit.mLastIndex];
            Assert.True(sound.GetAudioSource(playing).isPlaying);
            Assert.NotEqual(last, playing);
            sound.Stop(playing);
            last = playing;
        }
        // A set with one source cannot avoid a repeat, so it logs a message and plays nothing.
        sound.Play("Lone");
        Assert.Contains("needs 2 or more sources", log);
        Assert.False(sound.GetAudioSource("Jump").isPlaying);
    }

    [Fact]
    public void MusicLoadsPlaysAndUnloadsOneClipAndKeepsOnePlayer()
    {
        var clip = new AudioClip();
        Engine.AddAsset("Music/Theme", clip);
        Engine.AddScene("Next", () => { });
        var music = Create<NoSoundMusic>("Music");
        Assert.False(music.isMusicLoaded);
        // LoadMusic puts the clip from Music/Theme on the object's AudioSource. A missing path
        // leaves no music loaded.
        music.LoadMusic("Music/Theme");
        Assert.Same(clip, music.GetComponent<AudioSource>().clip);
        music.Play();
        Assert.True(music.GetComponent<AudioSource>().isPlaying);
        music.Mute(true);
        Assert.True(music.GetComponent<AudioSource>().mute);
        music.Pause();
        Assert.False(music.GetComponent<AudioSource>().isPlaying);
        music.LoadMusic("Music/Missing");
        Assert.False(music.isMusicLoaded);

        // A second NoSoundMusic is gone after a frame, and the first survives the load of Next as
        // sInstance.
        var second = Create<NoSoundMusic>("Music2");
        Frames(1);
        Assert.True(second == null);
        Engine.LoadSceneNow("Next");
        Assert.Same(music, NoSoundMusic.sInstance);
        Assert.True(music != null);
    }
}
