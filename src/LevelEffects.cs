/*
 * Switches the scene's mood to match the level the player stands on: sun color, skybox, particle
 * effect, ambient and music tracks, and color grading and bloom on the main camera's
 * post-processing profile. Each frame it scans the level objects for the one reporting the player,
 * but it applies the effects only every checkInterval seconds. While the parent's PlayerMovement
 * is frozen, bloom is turned off, any key press beeps, and level tracking pauses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class LevelEffects : MonoBehaviour
{
    [SerializeField]
    private List<Transform> levels, particleEffects;
    [SerializeField]
    private List<Material> skyboxes;
    [SerializeField]
    private List<float> colorGrading, bloomIntensity, bloomSoftKnee;

    private Transform character, musicSoundManager, ambientSoundManager, beepSpeaker;
    private Transform sunLight;
    

    /// <summary>
    /// This index, 0 to 4, is shared by every per-level list: skyboxes, colorGrading,
    /// bloomIntensity, bloomSoftKnee, the sun's light colors and the sound managers' children are
    /// all ordered by it.
    /// </summary>
    private int currentLevelIndex;

    [SerializeField]
    private float checkInterval = 1f;
    private float checkCounter;

    void Start() {
        character       = transform.parent;
        sunLight        = transform.GetChild(0);
        ambientSoundManager  = GameObject.Find("AmbientSoundManager").transform;
        musicSoundManager    = GameObject.Find("MusicSoundManager").transform;
        beepSpeaker     = GameObject.Find("BeepSpeaker").transform;
    }

    void Update() {
        // Returning early also stops checkCounter, so the interval resumes where it left off;
        // bloom stays off until the next UpdateLevelEffects turns it back on with a nonzero
        // bloomfactor.
        if(character != null && character.GetComponent<PlayerMovement>().IsFrozen()) {
            Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<Bloom>().enabled.value = false;
            if(Input.anyKeyDown) {
                beepSpeaker.GetComponent<AudioSource>().Play();
            }

            return;
        }

        checkCounter += Time.deltaTime;
        
        // Levels are matched by object name; if several report the player, the later one in the
        // list wins, and an unknown name keeps the previous index.
        foreach(Transform level in levels) {
            if(level.GetComponent<GroundAnimation>().PlayerOnLevel()) {
                if(level.name == "Level1") {
                    currentLevelIndex = 0;
                } else if(level.name == "Level2") {
                    currentLevelIndex = 1;
                } else if(level.name == "Level3") {
                    currentLevelIndex = 2;
                } else if(level.name == "LevelSugar") {
                    currentLevelIndex = 3;
                } else if(level.name == "LevelHalloween") {
                    currentLevelIndex = 4;
                }
            }
        }

        if(checkCounter >= checkInterval) {
            checkCounter = 0f;
            UpdateLevelEffects();
        }    
    }

    private void UpdateLevelEffects() {
        sunLight.GetComponent<WorldLighting>().SetColor(currentLevelIndex);

        RenderSettings.skybox = skyboxes[currentLevelIndex];

        // Null entries are skipped, so a level without particles leaves every effect off.
        for(int i=0; i<particleEffects.Count; i++) {
            if(particleEffects[i] != null) {
                if(i==currentLevelIndex) {
                    particleEffects[i].gameObject.SetActive(true);
                }
                else {
                    particleEffects[i].gameObject.SetActive(false);
                }
            }
        }

        // Only the current level's track plays; checking isPlaying keeps it from restarting at
        // every check, while all other children are stopped.
        for(int i=0; i<ambientSoundManager.childCount; i++){
            if(i==currentLevelIndex) {
                if(!ambientSoundManager.GetChild(i).GetComponent<AudioSource>().isPlaying) {
                    ambientSoundManager.GetChild(i).GetComponent<AudioSource>().Play();
                }
            } else {
                ambientSoundManager.GetChild(i).GetComponent<AudioSource>().Stop();
            }
        }

        for(int i=0; i<musicSoundManager.childCount; i++){
            if(i==currentLevelIndex) {
                if(!musicSoundManager.GetChild(i).GetComponent<AudioSource>().isPlaying) {
                    musicSoundManager.GetChild(i).GetComponent<AudioSource>().Play();
                }
            } else {
                musicSoundManager.GetChild(i).GetComponent<AudioSource>().Stop();
            }
        }

        // A factor of 0 switches the effect off entirely; otherwise the per-level value is scaled,
        // so a colorGrading entry of 10 with ccFactor 0.5 gives temperature 5. Bloom below works
        // the same way, though its soft knee is not scaled.
        if(Settings.ccFactor == 0f) {
            Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<ColorGrading>().enabled.value = false;
        } else {
            Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<ColorGrading>().enabled.value = true;
            Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<ColorGrading>().temperature.value = colorGrading[currentLevelIndex] * Settings.ccFactor;
        }

        if(Settings.bloomfactor == 0f) {
            Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<Bloom>().enabled.value = false;
        } else {
            Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<Bloom>().enabled.value = true;
            Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<Bloom>().intensity.value = bloomIntensity[currentLevelIndex] * Settings.bloomfactor;
            Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<Bloom>().softKnee.value = bloomSoftKnee[currentLevelIndex];
        }
    }
}
