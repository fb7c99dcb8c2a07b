using UnityEngine;

public class GameModel {

    public bool         inGame { get; set; }
    public bool         loadingGame { get; set; }

    public bool         multiplayerSession { get; set; }

    /// <summary>
    /// are we currently playing ? True if the scenario is loaded or we are in the setup phase of a generated scenario
    /// </summary>
    public bool         playingScenario { get; set; }

    public float        previousTimeScale { get; protected set; }

    public bool         gamePaused { get; protected set; }

    public GameModel() {
        multiplayerSession = false;
        inGame = false;

        // Captures the scale in effect when the model is created.
        previousTimeScale = Time.timeScale;
    }


    /// <summary>
    /// The scale is saved before being set to zero. A zero scale stops everything driven by scaled
    /// time.
    /// </summary>
    public void pause() {
        previousTimeScale = Time.timeScale;
        Time.timeScale = 0;
        gamePaused = true;
    }

    public void resume() {
        gamePaused = false;
        Time.timeScale = 1;
    }
}
