using System;
using ColonialDefense;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// Monster prefabs with blank art: the kinds the survival prefab uses (Snake, Roach), their
    /// bodies, and the blood splats. Digger, Leaper, Wisp and Friendly come later.
    /// </summary>
    public static class MonsterPrefabs
    {
        public static GameObject Snake, Roach;
        public static GameObject[] BloodSplats;

        /// <summary>
        /// The sheet's monster columns in order: Roach, Snake, Digger, Leaper, Wisp, Friendly
        /// (SurvivalFromCVS.MonsterPrefabs); the last four are still missing.
        /// </summary>
        public static GameObject[] SheetSlots
        {
            get { return new[] { Roach, Snake, null, null, null, null }; }
        }

        public static void Build()
        {
            Snake = Monster("Snake", typeof(Snake), 1f);
            Snake.GetComponent<Monster>().Speed = 1.2f;

            // Roach is internal to the game: its art per damage state is set by name.
            Roach = Monster("Roach", typeof(Snake).Assembly.GetType("ColonialDefense.Roach"), 2f);
            var roach = Roach.GetComponent<Monster>();
            Ui.Set(roach, "RoachWalkAnims", new[] { Anim(Roach, "Walk", "Walk", 4, 8f, true), Anim(Roach, "WalkHurt", "Walk", 4, 8f, true) });
            Ui.Set(roach, "RoachAttackAnims", new[] { Anim(Roach, "Attack", "Attack", 3, 4f, false), Anim(Roach, "AttackHurt", "Attack", 3, 4f, false) });
            Ui.Set(roach, "RoachHealthStates", new AnimationClip[0]);

            BloodSplats = new[] { Splat("BloodSplat1"), Splat("BloodSplat2") };
        }

        /// <summary>
        /// Root on the Monster layer: the monster script, a kinematic body, a trigger circle, the
        /// renderer with its animator and hue shift; the sprite animations are children.
        /// </summary>
        private static GameObject Monster(string name, Type kind, float maxHealth)
        {
            var go = Ui.Prefab(name, Settings.Monster, typeof(SpriteRenderer), typeof(SpriteAnimator), typeof(HueShift),
                typeof(Rigidbody2D), typeof(CircleCollider2D), kind);
            go.GetComponent<SpriteRenderer>().sprite = Ui.Art(name);
            go.GetComponent<HueShift>().MaxShift = 0.05f;
            var circle = go.GetComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 0.4f;

            var m = (Monster)go.GetComponent(kind);
            m.MaxHealth = maxHealth;
            m.Radius = 0.4f;
            m.BaseScore = 10;
            m.AttackSound = Ui.Sound(name + "Attack");
            m.Body = Body(name + "Body");
            if (kind == typeof(Snake))
            {
                m.WalkAnim = Anim(go, "Walk", "Walk", 4, 8f, true);
                m.AttackAnim = Anim(go, "Attack", "Attack", 3, 4f, false);
            }
            return go;
        }

        public static SpriteAnimation Anim(GameObject owner, string node, string animationName, int frames, float fps, bool looped)
        {
            var a = Ui.Node(node, owner.transform, typeof(SpriteAnimation)).GetComponent<SpriteAnimation>();
            a.AnimationName = animationName;
            a.Frames = Ui.Arts(owner.name + "_" + node, frames);
            a.FramesPerSecond = fps;
            a.IsLooped = looped;
            return a;
        }

        private static GameObject Body(string name)
        {
            var go = Ui.Prefab(name, 0, typeof(SpriteRenderer), typeof(MonsterBody));
            go.GetComponent<SpriteRenderer>().sprite = Ui.Art(name);
            go.GetComponent<MonsterBody>().BodyLifetime = 2f;
            return go;
        }

        private static GameObject Splat(string name)
        {
            var go = Ui.Prefab(name, 0, typeof(SpriteRenderer), typeof(SpriteAnimator), typeof(BloodSplat));
            go.GetComponent<SpriteAnimator>().AutoPlay = Anim(go, "Splat", "Splat", 3, 12f, false);
            return go;
        }
    }
}
