/*
 * Generic base for a state machine that holds a fixed set of allowed states keyed by their tag,
 * the current tag, and a data object for subclasses. Only tags present in the set are accepted;
 * any other tag throws. Every read and write of the current tag locks the controller instance.
 * Deriving from MarshalByRefObject lets instances be used by reference across application domain
 * boundaries.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace CfmShared.StateMachine
{
    public abstract class CfmStateController<TStateTag, TStateType, TControllerData> : MarshalByRefObject where TStateType : CfmState<TStateTag>
    {
        #region Fields

        private TStateTag currentStateTag;
        private Dictionary<TStateTag, TStateType> states = new Dictionary<TStateTag, TStateType>();

        #endregion

        #region Constructors

        /// <summary>
        /// Duplicate tags in allowedStates make Dictionary.Add throw ArgumentException. The initial
        /// tag is not validated, so a tag outside the set makes CurrentState throw
        /// KeyNotFoundException until a valid state is set.
        /// </summary>
        public CfmStateController(TStateType[] allowedStates, TStateTag initialStateTag, TControllerData controllerData)
        {
            lock (this)
            {
                foreach (TStateType allowedState in allowedStates)
                {
                    states.Add(allowedState.StateTag, allowedState);
                }

                currentStateTag = initialStateTag;
                Data = controllerData;
            }
        }

        /// <summary>
        /// Logs at Trace level only after SetCurrentStateTag succeeds; an unknown tag throws before
        /// anything is logged.
        /// </summary>
        public virtual void ChangeState(TStateTag newState)
        {
            TStateTag previousStateTag = CurrentStateTag;
            SetCurrentStateTag(newState);

            LogManager.GetCurrentClassLogger().Trace("{0} changed state from {1} to {2}.", GetType(), previousStateTag, newState);
        }

        #endregion

        #region Properties

        public TControllerData Data { get; protected set; }

        protected TStateTag CurrentStateTag
        {
            get
            {
                TStateTag result;

                lock (this)
                {
                    result = currentStateTag;
                }

                return result;
            }
        }

        public TStateType CurrentState
        {
            get
            {
                TStateType result;
                lock (this)
                {
                    result = states[currentStateTag];
                }

                return result;
            }
        }

        /// <summary>
        /// The membership check and the write happen under one lock, and the exception is raised
        /// only after the lock is released.
        /// </summary>
        protected void SetCurrentStateTag(TStateTag desiredStateTag)
        {
            Boolean stateChanged;

            lock (this)
            {
                stateChanged = states.ContainsKey(desiredStateTag);

                if (stateChanged)
                {
                    currentStateTag = desiredStateTag;
                }
            }

            if (!stateChanged)
            {
                throw new ApplicationException(GetType() + " attempts to change to unsupported state " + desiredStateTag);
            }
        }

        #endregion
    }
}
