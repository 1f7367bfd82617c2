using Prireto.Game.Scene;
using System.Linq;

namespace Prireto
{
    /// <summary>
    /// Turns a command, typed in the command box or spoken where a recogniser is connected, into
    /// an action. Words are separated by spaces and the first one picks the action.
    /// </summary>
    public class SpeechToDo
    {
        public void InputCommand(string command)
        {
            string[] words = command.Split(' ');
            switch (words[0])
            {
                case "スタート":
                    StartMenuScene.is_call_start = true;
                    break;
                case "リスタート":
                    GameOverScene.is_call_restart = true;
                    break;
                case "終了":
                    GameOverScene.is_call_game_end = true;
                    break;
                case "ぺったんこ":
                    BattleScene.is_pettanko = true;
                    break;
                case "琴葉茜":
                case "結月ゆかり":
                case "琴葉葵":
                    BattleScene.Action(words[0], string.Join(" ", words.Skip(1)));
                    break;
                case "ターゲット":
                    if (words.Length > 1 && Prireto.prireto.game_app.scene_manager.GetTargetScene() is BattleScene scene)
                    {
                        // Two numbers pick an enemy square by column and row; a name picks an ally.
                        if (words.Length > 2 && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y))
                        {
                            scene.battle_stage.SetEnemyTargetPoint(x, y);
                        }
                        else
                        {
                            scene.battle_stage.SetFriendTarget(words[1]);
                        }
                    }
                    break;
            }
        }
    }
}
