using System;
using UnityEngine;

namespace Norvitia 
{
	public class KTimer
	{
		public enum State
		{
			Inactive,
			Active,
			Finished,
			Paused,
			Delay,
		}
		
		/// <summary>
		/// Fixed capacity; starting with more than 50 phases throws IndexOutOfRangeException in
		/// AddPhase.
		/// </summary>
		private const int MAX_PHASES = 50;
		
		
		private float[] phases;
		private bool[] firstTimeInPhases;
		private int totalPhases;
				
		private float elapsedTime;
		private int lastSeconds = -1;
		
		public Action OnFinished;
		
		public State state { get; private set; }
		
		public int currentPhase { get; private set; }
		
		private KTimer delayTimer;
		
		/// <summary>
		/// Instantiates and starts the timer counting down
		/// </summary>
		/// <param name="seconds"></param>
		public void Start(params float[] seconds)
		{
			// A single zero-length phase is rejected; count-up timing goes through the bool
			// overload instead.
			if(seconds != null && seconds.Length > 0 && (seconds.Length > 1 || seconds[0] != 0))
			{
				phases = new float[MAX_PHASES];
				firstTimeInPhases = new bool[MAX_PHASES];
				totalPhases = 0;
				for(int i = 0; i < seconds.Length; i++)
				{
					AddPhase(seconds[i]);
				}
				state = State.Active;
				currentPhase = 0;
				elapsedTime = 0;
				lastSeconds = -1;
				
				// Reallocates the flags so every phase reports first-time again after a restart.
				ResetFirstTimeInPhases();
			}
			else
				Debug.Log("Must use Start() if counting upwards");
		}

		public void SetSeconds(int seconds)
		{
			elapsedTime = seconds;
		}

		/// <summary>
		/// Starts timer counting up in seconds, optionally resetting the elapsed time. 
		/// </summary>
		public void Start(bool resetTime = true, float delaySeconds = 0)
		{
			if (resetTime)
			{
				elapsedTime = 0;
				phases = null;
				lastSeconds = -1;
			}
			// Delays under 0.01s start immediately; otherwise a child countdown gates the switch
			// to Active in Update.
			if (delaySeconds >= 0.01f)
			{
				if(delayTimer == null)
					delayTimer = new KTimer();
				delayTimer.Start(delaySeconds);
				state = State.Delay;
			}
			else
				state = State.Active;
		}
		/// <summary>
		/// Starts timer counting up in seconds from the given value. 
		/// </summary>
		public void StartFrom(int fromSeconds, float delaySeconds = 0)
		{
			elapsedTime = fromSeconds;
			phases = null;
			lastSeconds = -1;
			if (delaySeconds >= 0.01f)
			{
				if(delayTimer == null)
					delayTimer = new KTimer();
				delayTimer.Start(delaySeconds);
				state = State.Delay;
			}
			else
				state = State.Active;
		}
		
		/// <summary>
		/// Set to the final state and turn off any events it may have had
		/// </summary>
		public void End()
		{
			// Leaves the phase index past the last phase and drops the OnFinished handler, so it
			// never fires after End.
			currentPhase = totalPhases;
			state = State.Inactive;
			OnFinished = null;
		}
		
		public void Pause()
		{
			if(state == State.Active)
				state = State.Paused;
		}
		
		public void UnPause()
		{
			if(state == State.Paused)
				state = State.Active;
		}
		
		private void AddPhase(float theLength)
		{
			phases[totalPhases] = theLength;
			firstTimeInPhases[totalPhases] = false;
			totalPhases++;
		}
		
		private void ResetFirstTimeInPhases()
		{
			if(firstTimeInPhases != null)
				firstTimeInPhases = new bool[MAX_PHASES];
		}
		
		public bool IsFirstTimeInPhase(int thePhase)
		{
			// Only phases that exist report a first time.
			if(thePhase >= totalPhases)
				return false;
			if(!firstTimeInPhases[thePhase])
			{
				firstTimeInPhases[thePhase] = true;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Gets the current phase in seconds. This is how long this phase will last in seconds.
		/// </summary>
		/// <returns></returns>
		public float GetCurrentPhaseLength()
		{
			if(phases == null)
				return 0;		
			
			return phases[currentPhase];
		}
		
		/// <summary>
		/// Gets the percentage of the elapsed timers phases 0-1
		/// </summary>
		public float GetPercentage()
		{
			// A zero-length phase divides to Infinity or NaN and is reported as complete (1).
			float val = elapsedTime / phases[currentPhase];		
			if(float.IsInfinity(val) || float.IsNaN(val))
				val = 1f;			
			return val;
		}
		
		public float GetPercentageInv()
		{
			float val = 1f - (elapsedTime / phases[currentPhase]);
			if(float.IsInfinity(val) || float.IsNaN(val))
				val = 0f;
			return val;
		}
		
		/// <summary>
		/// Each phase restarts elapsed time from zero, so leftover time past a phase end is
		/// discarded.
		/// </summary>
		private void NextPhase()
		{
			currentPhase++;
			elapsedTime = 0;
			if(totalPhases <= currentPhase)
			{
				state = State.Finished;
				
				// OnFinished fires once when the last phase ends and is cleared, so a restart
				// needs a new handler.
				if(OnFinished != null)
					OnFinished();
                OnFinished = null;  // reset so it doesnt accidently get used again for some reason!
			}
		}
		
		public void Update()
		{
			if(state == State.Delay)
			{
				// While delayed, only the child timer advances; this timer resumes counting on the
				// frame the delay finishes.
				delayTimer.Update();
				if(delayTimer.state == State.Finished)
					state = State.Active;
				else
					return;
			}
			// Time does not advance while the game is globally paused, even if this timer is
			// Active.
			if(state == State.Active && !Globals.gamePaused)
			{
				elapsedTime += Time.deltaTime;
				
				if(phases != null)
				{
					// Only one phase can end per frame, even if deltaTime covers several short
					// phases.
					if(elapsedTime >= phases[currentPhase])
						NextPhase();
				}
			}
		}

		public static string SecondsToClockString(float secs, bool includeMilliseconds = false, bool includeHours = false, bool padMinutes = true, bool roundUp = false)
		{
			// A fraction of a second counts as a whole one, carried into the minutes and hours.
			if(roundUp)
				secs = Mathf.CeilToInt(secs);

			int hours = (int)(secs / 3600);
			// Minutes are total minutes, wrapped at 60 when the hours are shown, so with
			// includeHours 3725s prints "1:02:05".
			int minutes = includeHours ? (int)(secs / 60) % 60 : (int)(secs / 60);
             int seconds = (int)secs % 60;
			
			string hourString = string.Empty;
			string minutesPadString = string.Empty;
			if(padMinutes)
				minutesPadString = "00";
			
			if(includeHours)
				hourString = hours + ":";
			
			if(!includeMilliseconds)
				return hourString + minutes.ToString(minutesPadString) + ":" + seconds.ToString("00");
			else
			{
				// Fractional part in thousandths, e.g. 12.345s gives "00:12:345".
				float fMilliseconds = secs - (int)secs;
				fMilliseconds *= 1000;
				return hourString + minutes.ToString(minutesPadString) + ":" + seconds.ToString("00") + ":" + ((int)fMilliseconds).ToString("000");
			}
		}
		
		/// <summary>
        /// Returns the elapsed time in a clock format (whole numbers only, and does not include days in the string)
        /// </summary>
        /// <param name="onlyReturnUpdates">Only return a string if the seconds of this display has changed</param>
        /// <returns></returns>
        public string GetClockString(bool onlyReturnUpdates = true, bool reverse = false, bool includeMilliseconds = false, bool includeHours = false, bool padMinutes = true, bool roundUp = false)
        {
            float elapsed = elapsedTime;
            if(roundUp)
                elapsed = Mathf.CeilToInt(elapsed);

            int hours = (int)(elapsed / 3600);
            int minutes = includeHours ? (int)(elapsed / 60) % 60 : (int)(elapsed / 60);
            int seconds = (int)elapsed % 60;

            if(onlyReturnUpdates)
            {
                // Returns null when the displayed whole second has not changed since the last
                // call; StartFrom and resetting Start clear this cache.
                if(seconds == lastSeconds)
                    return null;
                lastSeconds = seconds;
            }


            string hourString = string.Empty;
            string minutesPadString = string.Empty;
            if(padMinutes)
                minutesPadString = "00";

            if(includeHours)
                hourString = hours + ":";

            if(!includeMilliseconds)
                return hourString + minutes.ToString(minutesPadString) + ":" + seconds.ToString("00");
            else
            {
                float fMilliseconds = elapsed - (int)elapsed;
                fMilliseconds *= 1000;
                return hourString + minutes.ToString(minutesPadString) + ":" + seconds.ToString("00") + ":" + ((int)fMilliseconds).ToString("000");
            }
		}
		
		public int GetClockSeconds()
		{
			return (int)elapsedTime;
		}
	}
}
