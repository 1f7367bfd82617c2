/*
 * Entry scene: on its first `Update` it queues the next scene chosen by the hard-coded `mode`,
 * which is 1, the start menu.
 */
namespace Prireto.Game.Scene
{
    public class StartUpScene : SceneBase
    {
        public StartUpScene()
        {
            
        }
        public override void Update()
        {
            int mode = 1;

            //mode=2　ゲームオーバー動作テスト用
            //mode=1　メニュー動作テスト用
            switch (mode)
            {
                case 0:
                    Prireto.prireto.game_app.scene_manager.NextScene(new Scene.BattleScene());
                    break;
                case 1:
                    Prireto.prireto.game_app.scene_manager.NextScene(new StartMenuScene());
                    break;
                case 2:
                    Prireto.prireto.game_app.scene_manager.NextScene(new Scene.GameOverScene(270));
                    break;
            }
        }
        public override void Draw()
        {

        }

        public override void Dispose()
        {

        }
    }
}
