using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuavoTo.V1
{
	public class CommandThreadV1 : CommandThread
	{
		static List<CommandResponder> m_responders;
        public CommandThreadV1()
        {            
        }

		public static void RegisterResponder(CommandResponder responder)
		{
			if (m_responders == null)
				m_responders = new List<CommandResponder> ();

			if (!m_responders.Contains (responder))
			{
				m_responders.Add (responder);
				m_responders.Sort ((a, b) => a.GetOrder () - b.GetOrder ());
			}
		}

		public static void UnregisterResponder(CommandResponder responder)
		{
			if (m_responders != null)
				m_responders.Remove (responder);
		}

        public void Force()
        {
            if (m_responders != null)
            {
                foreach (var responder in m_responders)
                    responder.Force(STATUS == COMMAND_STATUS.PLAYING);
            }
        }

        public override void Init (CommandEngine _engine, string text, int commandId)
		{
			base.Init (_engine, text, commandId);
			m_commands = CommandParser.Parse(text);
		}

		public override void Next() 
		{
			if (IsPaused)
			{
				Resume ();
				return;
			}

			if (SingletonMonoBehaviour<GameUIManager>.Instance.GameText.TypeWriting) 
			{
				SingletonMonoBehaviour<GameUIManager>.Instance.GameText.CompleteTypeAnimation ();
				return;
			}

			if( STATUS == COMMAND_STATUS.WAITING )
				STATUS = COMMAND_STATUS.PLAYING;
		}

		public override void Load(int commandId)
		{
            CommandId = 1;
            SceneStateManager.ResetState();
			Force(); // Force any object to Runtime
            base.StartCoroutine(RunCommandsV1(commandId));
		}

        public void LoadAndStop(int commandId)
        {
            CommandId = 1;
            SceneStateManager.ResetState();
            Force(); // Force any object to Runtime
            base.StartCoroutine(RunCommandsV1(commandId, true));
        }

        public override void Jump(int commandId)
		{
            CommandId = commandId;
        }

		public override void Run()
		{
			if( STATUS == COMMAND_STATUS.READY_TO_PLAY )
				STATUS = COMMAND_STATUS.PLAYING;
        }

		public override void Pause()
		{
            SingletonMonoBehaviour<GameUIManager>.Instance.Paused = true;
            IsPaused = true;
		}

		public override void Resume()
		{
			if (IsPaused)
			{
				IsPaused = false;
                SingletonMonoBehaviour<GameUIManager>.Instance.Paused = false;
            }
		}

		public override void Terminate()
		{
			if( STATUS != COMMAND_STATUS.END )
				STATUS = COMMAND_STATUS.TERMINATING;
		}

		IEnumerator ApplyState()
		{
			if (STATUS == COMMAND_STATUS.INIT)
				STATUS = COMMAND_STATUS.READY_TO_PLAY;

			while (STATUS != COMMAND_STATUS.PLAYING && STATUS != COMMAND_STATUS.TERMINATING)
				yield return null;

			if (string.IsNullOrEmpty (SingletonMonoBehaviour<GameManager>.Instance.PlayerName)) 
			{
				yield return new WaitForSeconds (0.5f);
				yield return GameUIManager.OpenInputNickName (false);
			}
			
			SceneStateManager.ApplyState (Engine);
			CanvasManager.ApplyLoad ();
		}
        
        IEnumerator RunCommandsV1(int startCommand = 1, bool executeOnlyOne = false)
        {
            Command command = GetCommand(CommandId, m_commands);
            while (command != null)
            {
				if (CommandId >= startCommand)
					EditorInteractManager.OnCommandExecute (CommandId);
				
                if (command.GetType() == typeof(ChoiceStartCommand))
                {
                    ChoiceStartCommand choiceStart = (ChoiceStartCommand)command;
                    if( CommandId >= startCommand ) // this command is running now, (not preview)
                    {
						if (choiceStart.useObjects) {
							yield return ApplyState ();

							bool choosen = false;
							while (!choosen) {
								if (Input.GetMouseButtonDown (0)) {
									string name = CanvasManager.HitTest ();
									if (!string.IsNullOrEmpty (name)) {
										foreach (var choice in choiceStart.choices) {
											if (choice.Text == name) {												
												choosen = true;
												CommandId = choice.Id + 1;
												break;
											}
										}
									}
								}

								yield return null;
							}
						} else {
							SingletonMonoBehaviour<GameManager>.Instance.AutoStop ();

							SingletonMonoBehaviour<GameUIManager>.Instance.OpenQuestion (choiceStart);
							yield return ApplyState ();

							int prevCommand = CommandId;
							while (prevCommand == CommandId)
								yield return null;
						}
                    }
                    else
                    {
                        if( choiceStart.choices.Count == 0 )
                            CommandId = choiceStart.choiceEnd.Id;
                        else if (startCommand >= choiceStart.choiceEnd.Id)
                            CommandId = choiceStart.choices[choiceStart.choices.Count - 1].Id + 1;
                        else
                        {
                            // find target to preview
                            for (int i = choiceStart.choices.Count - 1; i >= 0; i--)
                            {
                                int choiceId = choiceStart.choices[i].Id;
                                if (choiceId > startCommand)
                                    continue;

                                if( choiceId == startCommand ) // the command to preview is defined
                                {
                                    startCommand = CommandId;
                                    CommandId = CommandId - 1;
                                }
                                else    // some command to preview is defined
                                    CommandId = choiceId + 1;

                                break;
                            }

                            // not found - run
                            if (CommandId == choiceStart.Id)
                                CommandId = CommandId + 1;                            
                        }
                    }
                }
                else if (command.GetType() == typeof(ChoiceCommand))
                {
                    ChoiceCommand choice = (ChoiceCommand)command;
                    CommandId = choice.choiceEnd.Id;
                }
                else if (command.GetType() == typeof(ChoiceRestartCommand))
                {
                    ChoiceRestartCommand choiceRestart = (ChoiceRestartCommand)command;
                    if (choiceRestart.choiceStart != null)
                        CommandId = choiceRestart.choiceStart.Id;
                    else
                        CommandId = CommandId + 1;
                }
                else if (command.GetType() == typeof(ChoiceEndCommand))
                {
                    if (((ChoiceEndCommand)command).Clear)
                        SceneStateManager.ResetState();

                    CommandId = CommandId + 1;
                }
                else if (command.GetType() == typeof(SetExpressionCommand))
                {
                    if (CommandId >= startCommand)  // this command is running now, (not preview)
                    {
                        yield return ApplyState();

                        if (SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData != null &&
                            SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.Data != null)
                        {
                            SetExpressionCommand setExpression = (SetExpressionCommand)command;

                            Expressions e = SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.Data;
                            e.Assign(setExpression.Expression);
                        }
                    }

                    CommandId = CommandId + 1;
                }
                else if (command.GetType() == typeof(ConditionStartCommand))
                {
                    ConditionStartCommand conditionStart = (ConditionStartCommand)command;
                    if (CommandId >= startCommand)  // this command is running now, (not preview)
                    {
                        if (SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData != null &&
                            SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.Data != null)
                        {
                            Expressions e = SingletonMonoBehaviour<GameManager>.Instance.LoadedSaveData.Data;
                            bool passed = false;
                            foreach (ConditionCommand condition in conditionStart.conditions)
                            {
                                if (e.Compare(condition.Expression))
                                {
                                    CommandId = condition.Id + 1;
                                    passed = true;
                                    break;
                                }
                            }

                            if( !passed )
                                CommandId = conditionStart.conditionEnd.Id;
                        }
                        else
                            CommandId = CommandId + 1;
                    }
                    else
                    {
                        if (startCommand >= conditionStart.conditionEnd.Id)
                            CommandId = conditionStart.conditionEnd.Id;
                        else
                        {
                            // find target to preview
                            for (int i = conditionStart.conditions.Count - 1; i >= 0; i--)
                            {
                                int conditionId = conditionStart.conditions[i].Id;
                                if (conditionId > startCommand)
                                    continue;

                                CommandId = conditionId + 1;

                                break;
                            }

                            // not found - run
                            if (CommandId == conditionStart.Id)
                                CommandId = CommandId + 1;
                        }
                    }
                }
                else if (command.GetType() == typeof(ConditionCommand))
                {
                    ConditionCommand condition = (ConditionCommand)command;
                    CommandId = condition.conditionEnd.Id;
                }
                else if (command.GetType() == typeof(ConditionEndCommand))
                {
                    if (((ConditionEndCommand)command).Clear)
                        SceneStateManager.ResetState();

                    CommandId = CommandId + 1;
                }
                else if (command.GetType() == typeof(ContentCommand))
                {
                    ContentCommand content = (ContentCommand)command;

                    if (m_responders != null)
                    {                        
                        List<string> args = new List<string>();
                        args.Add(content.NickName);
                        args.Add(content.Text);

                        foreach (var responder in m_responders)
                        {
                            if (responder.ApplyCommandToState("content", args, SceneStateManager.GetState(), Engine))
                                break;
                        }
                    }

                    if (CommandId >= startCommand ) // this command is running now, (not preview)
                    {
                        yield return ApplyState();
                        yield return WaitInput();
                    }
                    else
                        SceneStateManager.GetState().ClearImmediate();

                    CommandId = CommandId + 1;
                }
                else if (command.GetType() == typeof(FuncCommand))
                {
                    FuncCommand func = (FuncCommand) command;
                    
					if (m_responders != null) 
					{                        
						foreach (var responder in m_responders) 
						{
							if (responder.ApplyCommandToState (func.Name, func.Args, SceneStateManager.GetState (), Engine)) 
							{
								break;
							}
						}
					}

					CommandId = CommandId + 1;
                }
                else if (command.GetType() == typeof(CharacterCommand))
                {
                    CharacterCommand ch = (CharacterCommand)command;
                    
                    List<string> args = new List<string>();
                    args.Add(ch.Name);
                    args.Add(ch.FuncName);
                    args.AddRange(ch.Args);

                    if (m_responders != null)
                    {                        
                        foreach (var responder in m_responders)
                        {
                            if (responder.ApplyCommandToState("character", args, SceneStateManager.GetState(), Engine))
                                break;
                        }
                    }

                    CommandId = CommandId + 1;
                }
                else if (command.GetType() == typeof(WaitCommand))
                {
                    if (CommandId >= startCommand ) // this command is running now, (not preview)
                    {
                        yield return ApplyState();
                        WaitCommand cmd = (WaitCommand) command;
                        if( cmd.Time > 0 )
                        {
                        	yield return new WaitForSeconds(cmd.Time);
                        }
                        
                        if( cmd.WaitForInput )
                        {                            
                            yield return WaitInput();
                        }
                    }

                    CommandId = CommandId + 1;
                }
                else if (command.GetType() == typeof(ClearCommand))
                {
                    SceneStateManager.ResetState();
                    CommandId = CommandId + 1;
                }
                else
                {
                    command.Execute(Engine );
                    CommandId = CommandId + 1;
                }

                if (CommandId >= startCommand && SceneStateManager.IsApplyRequested())
                    yield return ApplyState();

                while (SceneStateManager.Busy())
					yield return null;

				// if this operation is playing only one command, exit
				if (executeOnlyOne && CommandId > startCommand) {
					executeOnlyOne = false;
					yield return ApplyState ();
					yield break;
				}

                if (STATUS == COMMAND_STATUS.TERMINATING)
                {
                    STATUS = COMMAND_STATUS.TERMINATED;
                    yield break;
                }

                command = GetCommand(CommandId, m_commands);
            }

            STATUS = COMMAND_STATUS.END;
			
			GameManager.Instance.EndChapter ();			
        }
    }
}
