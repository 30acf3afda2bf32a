/*
 * Keeps an ordered list of HUD components and passes LoadContent, Update and three draw passes on
 * to each of them, in the order they were added. A subclass registers components with AddComponent
 * before LoadContent runs. Each draw pass filters on Enabled and on the UseWorldSpace and
 * DrawInWorld flags. A component with DrawInWorld set but UseWorldSpace clear passes both the
 * screen-space and the in-world filter, so it is drawn twice.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Tweaker;

namespace HUD
{
   public abstract class HUDManager
   {
      /// <summary>
      /// Used only as the list's starting capacity; the list grows past 20 entries without error.
      /// </summary>
      protected static readonly int MAX_NUM_HUDCOMPONENTS = 20;

      [TweakBool]
      protected static bool DRAW_HUD_BOUNDS = false;

      protected List<HUDComponent> hudComponents;
      public SpriteSheet SpriteSheet { get; protected set; }

      //------------------------------------
      // Construction
      //------------------------------------

      public HUDManager()
      {
         hudComponents = new List<HUDComponent>(MAX_NUM_HUDCOMPONENTS);
      }

      //------------------------------------
      // Methods
      //------------------------------------
      public virtual void AddComponent(HUDComponent component)
      {
         hudComponents.Add(component);
      }

      public virtual void LoadContent(ContentManager content)
      {
         // Enabled is not checked here, so disabled components still load their content.
         foreach (HUDComponent hc in hudComponents)
            hc.LoadContent(content);
      }

      public virtual void Update(GameTime gameTime)
      {
         foreach (HUDComponent component in hudComponents)
         {
            if (component.Enabled)
            {
               component.Update(gameTime);
            }
         }
      }

      public virtual void DrawScreenSpace(GameTime gameTime, SpriteBatch spriteBatch)
      {
         foreach (HUDComponent hc in hudComponents)
         {
            if (hc.Enabled && !hc.UseWorldSpace)
            {
               hc.Draw(gameTime, spriteBatch);
            }
         }
      }

      public virtual void DrawWorldSpace(GameTime gameTime, SpriteBatch spriteBatch)
      {
         foreach (HUDComponent hc in hudComponents)
         {
            // DrawInWorld components are skipped here because DrawInWorld draws them.
            if (hc.Enabled && hc.UseWorldSpace && !hc.DrawInWorld)
            {
               hc.Draw(gameTime, spriteBatch);
            }
         }
      }

      public virtual void DrawInWorld(GameTime gameTime, SpriteBatch spriteBatch)
      {
         foreach (HUDComponent hc in hudComponents)
         {
            if (hc.Enabled && hc.DrawInWorld)
            {
               hc.Draw(gameTime, spriteBatch);
            }
         }
      }
   }
}
