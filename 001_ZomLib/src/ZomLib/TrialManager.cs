/*
 * Holds a trial flag as a singleton game component and raises TrialModeDisabled when the flag goes
 * from set to cleared. The flag starts cleared, and ShowMarketPlace is the public way shown to
 * clear it.
 */
using System;
using Core;
using Microsoft.Xna.Framework;

namespace ZomLib
{
    public delegate void TrialModeDisabledHandler();

    public class TrialManager : Singleton<TrialManager>, IGameComponent, IUpdateable
    {
        public event TrialModeDisabledHandler TrialModeDisabled;
        protected bool isTrial;
        public bool IsTrial
        {
            get
            {
                return isTrial;
            }
            protected set
            {
                // The event fires only on a true-to-false change: clearing an already cleared
                // flag, or setting it, raises nothing, and with no subscribers the call is
                // skipped.
                bool wasTrial = isTrial;

                isTrial = value;

                if (!isTrial)
                    if (wasTrial)
                        if (TrialModeDisabled != null)
                            TrialModeDisabled();
            }
        }
        public TrialManager()
        {
            isTrial = false;
        }


        #region IGameComponent Members

        public bool Enabled
        {
            get;
            set;
        }

        #endregion

        #region IUpdateable Members

        public int UpdateOrder
        {
            get;
            set;
        }

        #endregion

        #region IProcessable Members

        public event EventHandler<EventArgs> EnabledChanged;

        public event EventHandler<EventArgs> UpdateOrderChanged;

        public void Update(GameTime gameTime)
        {

        }

        #endregion

        #region IGameComponent Members

        public void Initialize()
        {
            Enabled = true;
        }

        #endregion
        /// <summary>
        /// The player index is not used.
        /// </summary>
        public void ShowMarketPlace(PlayerIndex player)
        {
            IsTrial = false;
        }
    }
}
