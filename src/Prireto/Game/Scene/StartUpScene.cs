namespace Prireto.Game.Scene
{
    public class StartUpScene : SceneBase
    {
        public StartUpScene()
        {
            
        }
        /// <summary>
        /// Picks the first real scene on its first Update: 0 opens battle, 1 the menu and 2 game
        /// over with a sample score.
        /// </summary>
        public override void Update()
        {
            int mode = 1;

            //mode=2　ゲームオーバー動作テスト用
            //mode=1　メニュー動作テスト用
            switch (mode)
            {
                case 0:
                    Scene.BattleScene scene = new Scene.BattleScene();
                    Prireto.prireto.game_app.scene_manager.NextScene(scene);
                    break;
                case 1:
                    var scene2=new StartMenuScene();
                    Prireto.prireto.game_app.scene_manager.NextScene(scene2);
                    break;
                case 2:
                    var scene1 = new Scene.GameOverScene(270);
                    Prireto.prireto.game_app.scene_manager.NextScene(scene1);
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
