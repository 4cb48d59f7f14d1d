// The start's gameplay objects of the main scene (the host's part, standing in for Unity's scene
// and prefab files): the level hub, the player, the map prefabs, the effects and the touch panel.
using System.Linq;
using Stubs;
using UnityEngine;
using UnityEngine.Experimental.U2D;
using UnityEngine.U2D;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The roots the fill links GameController to; what the fill cannot know is added:
        /// the player's collider and layers, the trap sprites, the map prefabs.</summary>
        static partial void BuildGameplay(Transform canvas)
        {
            Root<GameController>("GameController");
            var player = Root<PlayerManager>("PlayerManager");
            var body = player.gameObject.AddComponent<BoxCollider2D>();
            body.isTrigger = true;
            body.size = new Vector2(0.3f, 0.3f);
            player.characterLayer = Child<Transform>(player.transform, "characterLayer");
            player.character = Child<CharacterManager>(player.characterLayer, "character");
            var circles = Root<CircleManager>("CircleManager");
            circles.timeToSpawn = 0.1f;
            circles.mapNormalPrefab = MapPrefab("map normal", typeof(MapNormalScript), "normalSetting");
            circles.mapFakePrefab = MapPrefab("map fake", typeof(MapFakeScript), "fakeSetting");
            circles.mapRunPrefab = MapPrefab("map run", typeof(MapRunScript), "runSetting");
            circles.mapFallPrefab = MapPrefab("map fall", typeof(MapFallScript), "fallSetting");
            Root<EffectController>("EffectController");
            Set(Root<SpriteManager>("SpriteManager"), "sprites", Enumerable.Range(0, 5).Select(i => Sprite.Blank("trap_0" + i)).ToArray());
            Child<TouchPanelScript>(canvas, "TouchPanel");
            // The screens of a run show and hide by their own UIAnimation.
            foreach (var (screen, field) in new[] { ("InGame", "anim"), ("MenuInGame", "anim"), ("Tutorial", "tutAnim"), ("MesBox", "anim"), ("Toast", "anim") })
            {
                Transform t = canvas.Find(screen);
                Set(t.GetComponents<MonoBehaviour>().First(c => !(c is UIAnimation)), field, t.GetComponent<UIAnimation>());
            }
        }

        /// <summary>The beat helper listens to the music that is heard (its time moves the progress bar);
        /// its beat analysis is tuned to the bundled tracks (8 kHz, little below 600 Hz) within the
        /// Inspector's ranges.</summary>
        static partial void GameplayLoaded()
        {
            var rhythm = UnityEngine.Object.FindObjectOfType<RhythmHelper>();
            Set(rhythm, "audioSource", UnityEngine.Object.FindObjectOfType<RhythmTool>().audioSourceReal);
            Set(rhythm, "sensibility", 20f);
            Set(rhythm, "minValue", 0.2f);
        }

        /// <summary>A map prefab, made by hand so the settings of other kinds stay empty: MapScript
        /// with its checker, trap (a group at the circle's centre holding the spike, a trigger tagged
        /// Dead, and the checkpoint star), perfect marker, light, and the one setting of its kind.</summary>
        private static MapScript MapPrefab(string name, System.Type settingType, string settingField)
        {
            GameObject go = SceneFill.Prefab(name);
            var map = go.AddComponent<MapScript>();
            map.checker = Child<MapCheckerScript>(go.transform, "checker");
            map.checker.map = map;
            var trap = map.trap = Child<MapTrapScript>(go.transform, "trap");
            trap.map = map;
            trap.trapGroupTransform = Child<Transform>(trap.transform, "trapGroup");
            trap.trapGroupGO = trap.trapGroupTransform.gameObject;
            trap.trapSprite = Child<SpriteRenderer>(trap.trapGroupTransform, "trapSprite");
            trap.trapSpriteGO = trap.trapSprite.gameObject;
            trap.trapSpriteTransform = trap.trapSprite.transform;
            trap.trapSpriteGO.tag = "Dead";
            var spike = trap.trapSpriteGO.AddComponent<BoxCollider2D>();
            spike.isTrigger = true;
            spike.size = new Vector2(0.4f, 0.4f);
            trap.checkpointTransform = Child<Transform>(trap.trapGroupTransform, "checkpoint");
            trap.checkpointGO = trap.checkpointTransform.gameObject;
            var perfect = map.perfectPoint = Child<MapPerfectPoint>(go.transform, "perfectPoint");
            perfect.map = map;
            perfect.perfectGroupTransform = Child<Transform>(perfect.transform, "perfectGroup");
            perfect.normalSprite = Child<SpriteRenderer>(perfect.perfectGroupTransform, "normalSprite");
            perfect.smallSprite = Child<SpriteRenderer>(perfect.perfectGroupTransform, "smallSprite");
            map.lightShape = Child<CircleShapeScript>(go.transform, "lightShape");
            map.lightShape.direction = 1;
            map.lightShape.spriteShapeController = map.lightShape.gameObject.AddComponent<SpriteShapeController>();
            map.lightShape.spriteShapeRenderer = map.lightShape.gameObject.AddComponent<SpriteShapeRenderer>();
            map.lightShapeTransform = map.lightShape.transform;
            Component setting = go.AddComponent(settingType);
            Set(setting, "map", map);
            Set(map, settingField, setting);
            return map;
        }
    }
}
