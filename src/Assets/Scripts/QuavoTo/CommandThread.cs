using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// Runs a parsed script: holds the commands, the current command id and the play state.
	/// The engine-version thread (CommandThreadV1) walks the commands.
	/// </summary>
	public abstract class CommandThread : MonoBehaviour
	{
		public enum COMMAND_STATUS
		{
			INIT,
			READY_TO_PLAY,
			PLAYING,
			WAITING,
			TERMINATING,
			TERMINATED,
			END,
		}

		// seconds an auto-played line stays before the thread moves on
		private const float AutoWaitTime = 2f;

		protected List<Command> m_commands;
		private bool m_auto;

		public List<Command> Commands
		{
			get { return m_commands; }
		}

		public int CommandId { get; protected set; }
		protected COMMAND_STATUS STATUS { get; set; }
		protected bool IsPaused { get; set; }
		protected CommandEngine Engine { get; private set; }

		public bool IsReadyToPlay
		{
			get { return STATUS != COMMAND_STATUS.INIT; }
		}

		public bool IsTerminated
		{
			get { return STATUS == COMMAND_STATUS.TERMINATED || STATUS == COMMAND_STATUS.END; }
		}

		public virtual void Init(CommandEngine engine, string text, int commandId)
		{
			Engine = engine;
			STATUS = COMMAND_STATUS.INIT;
		}

		public abstract void Load(int commandId);
		public abstract void Next();
		public abstract void Jump(int commandId);
		public abstract void Run();
		public abstract void Pause();
		public abstract void Resume();
		public abstract void Terminate();

		public void StartAuto()
		{
			m_auto = true;
		}

		public void StopAuto()
		{
			m_auto = false;
		}

		protected Command GetCommand(int id, List<Command> commands)
		{
			if (commands == null)
				return null;

			foreach (Command command in commands)
			{
				if (command.Id == id)
					return command;
			}
			return null;
		}

		/// <summary>
		/// Waits for the reader's tap (Next); in auto mode the thread taps itself.
		/// The position is saved first, so the story resumes at this line; the moved save goes up with the next upload (050004).
		/// </summary>
		protected IEnumerator WaitInput()
		{
			SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.IsDirty = true;
			SingletonMonoBehaviour<GameManager>.Instance.AutoSave();

			if (STATUS != COMMAND_STATUS.TERMINATING)
				STATUS = COMMAND_STATUS.WAITING;
			float waited = 0f;
			while (STATUS == COMMAND_STATUS.WAITING)
			{
				if (m_auto && !IsPaused)
				{
					waited += Time.deltaTime;
					if (waited >= AutoWaitTime)
					{
						waited = 0f;
						Next();
					}
				}
				yield return null;
			}
		}
	}
}
