/*
 * Runs the first level either as the tutorial or as a normal level, depending on whether the
 * player's stats say the tutorial is done. On load it takes the scene, map, player and content
 * from global managers and places the player at map cell (3, 3). A new player is then stripped and
 * reset, the stairs are removed and the minimap is disabled. Update enters the intro state once
 * and then forwards every frame to whichever state is current.
 */
using Microsoft.Xna.Framework;
using ZomLib.Level.Scripts.Tutorial;
using ZomLib.Level.Props;
using ZomLib.Stats;
using ZomLib.HUD;

namespace ZomLib.Level.Scripts
{
  public class TutorialLevelScript : LevelScript
  {
    #region Constructor

    public TutorialLevelScript() : base() {}

    #endregion
    #region Update

    public override void Update(GameTime gameTime)
    {

      // When the tutorial is already complete, no state is entered, so every call does nothing.
      if (currentState == null)
      {
        if (!Player.Stats.HasCompletedTutorial)
        {
          EnterState(new StateIntro(this));
        }
      }
      else
      {
        currentState.Update(gameTime);
      }
    }

    #endregion

    #region Base class overrides

    /// <summary>
    /// This method automatically would automatically run when the map is loaded 
    /// if the Mission_Begin state didn't block it.
    /// </summary>
    public override void OnLevelLoad()
    {
      // These references come from the current scene, so they must be set before any later line
      // uses Map or Player.
      Scene = SceneManager.Instance.CurrentScene;
      Map = Scene.Map;
      Player = Scene.Player;
      this.Content = GameStateManagement.ScreenManager.Instance.Game.Content;

      Vector2 spawnPosition = Map.GetWorldPositionFromCell(3, 3);
      Player.Fixture.Body.Position = spawnPosition;

      if (Player.Stats.HasCompletedTutorial)
      {
        Player.GiveDefaultWeapons();
        Player.CycleWeapons();
      }
      else
      {
        ResetPlayer();
        RemoveAllStairs();
        GameStateManagement.ScreenManager.Instance.HudManager.Minimap.Enabled = false; // disable the minimap until after the tutorial
      }
    }

    #endregion
    #region Methods

    protected void ResetPlayer()
    {
      Player.RemoveAllWeapons();
      Player.Stats.ResetStats();

      if (TrialManager.Instance.IsTrial)
      {
        // The 15 points match the loop's 5 passes × 3 AddPoint calls, leaving a trial player with
        // 5 extra Vitality and 10 extra Defense.
        Player.Stats.UnspentPoints += 15;
        for (int i = 0; i < 5; i++)
        {
          Player.Stats.AddPoint(StatType.Vitality);
          Player.Stats.AddPoint(StatType.Defense);
          Player.Stats.AddPoint(StatType.Defense);
        }
      }
    }

    /// <summary>
    /// we don't wnat any stair cases in the level until we want the player to find them in the 
    /// tutorial, so we remove them and reinstate them later
    /// </summary>
    private void RemoveAllStairs()
    {
      // Walking backwards keeps RemoveAt from shifting entries that have not been visited yet; the
      // body is removed from the world while index i is still valid.
      for (int i = Map.PropList.Count - 1; i >= 0; i--)
      {
        if (Map.PropList[i] is Stair)
        {
          Scene.World.RemoveBody(Map.PropList[i].Fixture.Body);
          Map.PropList.RemoveAt(i);
        }
      }
    }

    #endregion
  }
}
