using System;
using ColonialDefense;
using UnityEngine;

namespace GamePlayer
{
    /// <summary>
    /// Monster prefabs with blank art: the six kinds the waves and sheets name, their bodies, the
    /// digger's hole, the blood splats, and the nanobot swarm GameScene holds. Built after
    /// WeaponPrefabs (the friendly drops its gem).
    /// </summary>
    public static class MonsterPrefabs
    {
        public static GameObject Roach, Snake, Digger, Leaper, Wisp, Friendly, NanobotSwarm;
        public static GameObject[] BloodSplats;

        /// <summary>
        /// The sheet's monster columns in order: Roach, Snake, Digger, Leaper, Wisp, Friendly
        /// (SurvivalFromCVS.MonsterPrefabs).
        /// </summary>
        public static GameObject[] SheetSlots
        {
            get { return new[] { Roach, Snake, Digger, Leaper, Wisp, Friendly }; }
        }

        public static void Build()
        {
            Snake = Monster("Snake", typeof(Snake), 1f, "Walk", "Attack");
            Snake.GetComponent<Monster>().Speed = 1.2f;

            // Roach: its walk and attack art per damage taken (index MaxHealth - Health).
            Roach = Monster("Roach", typeof(Roach), 2f);
            var roach = Roach.GetComponent<Roach>();
            roach.RoachWalkAnims = new[] { Anim(Roach, "Walk", "Walk", 4, 8f, true), Anim(Roach, "WalkHurt", "Walk", 4, 8f, true) };
            roach.RoachAttackAnims = new[] { Anim(Roach, "Attack", "Attack", 3, 4f, false), Anim(Roach, "AttackHurt", "Attack", 3, 4f, false) };
            roach.RoachHealthStates = new AnimationClip[0];

            // Digger: walks four cycles, digs in, 2.5 s underground, comes up 2 units closer.
            Digger = Monster("Digger", typeof(Digger), 2f, "Walk", "Attack", "DigIn", "DigOut");
            var digger = Digger.GetComponent<Digger>();
            digger.Speed = 0.8f;
            digger.HolePrefab = Body("DiggerHole", 3f);

            // Leaper: walks to 5 units, then two leaps (charge, jump, three flight cycles, landing).
            Leaper = Monster("Leaper", typeof(Leaper), 1f, "Walk", "Attack", "Charging", "Jumping", "Flying", "Landing");
            var leaper = Leaper.GetComponent<Leaper>();
            leaper.InitalJumpDistance = 5f;
            leaper.JumpScaleCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 1.5f), new Keyframe(1f, 1f));

            // Wisp: wanders inside the 16 x 10 screen; its "body" is the explosion.
            Wisp = Monster("Wisp", typeof(Wisp), 1f, "Walk", "Attack");
            var wisp = Wisp.GetComponent<Wisp>();
            wisp.WanderRadius = 2f;
            wisp.HasSplat = false;
            wisp.DeathSound = Ui.Sound("WispExplode");
            wisp.Body = Body("WispExplosion", 0.5f);

            Friendly = Monster("Friendly", typeof(Friendly), 1f, "Walk", "Attack");
            var friendly = Friendly.GetComponent<Friendly>();
            friendly.IsEnemy = false;
            friendly.GemPrefab = WeaponPrefabs.GemPrefab;
            friendly.EnemySpawns = new[] { Snake, Roach };

            NanobotSwarm = BuildSwarm();
            BloodSplats = new[] { Splat("BloodSplat1"), Splat("BloodSplat2") };
        }

        /// <summary>
        /// Root on the Monster layer: the monster script, a body that MovePosition moves, a trigger
        /// circle, the renderer with its animator and hue shift; the named sprite animations are
        /// children, 4 frames at 8 fps (looped: Walk; the others play once, so three flight cycles
        /// outlast the leaper's JumpTime and it lands on its mark).
        /// </summary>
        private static GameObject Monster(string name, Type kind, float maxHealth, params string[] anims)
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
            m.Body = Body(name + "Body", 2f);
            // The splat lands a little behind the monster's centre.
            m.BloodOffset = new Vector3(-0.2f, 0f, 0f);
            foreach (string anim in anims)
            {
                var a = Anim(go, anim, anim, 4, 8f, anim == "Walk");
                if (anim == "Walk")
                {
                    m.WalkAnim = a;
                }
                else if (anim == "Attack")
                {
                    m.AttackAnim = a;
                }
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

        /// <summary>A sprite that a MonsterBody removes after its lifetime.</summary>
        private static GameObject Body(string name, float lifetime)
        {
            var go = Ui.Prefab(name, 0, typeof(SpriteRenderer), typeof(MonsterBody));
            go.GetComponent<SpriteRenderer>().sprite = Ui.Art(name);
            go.GetComponent<MonsterBody>().BodyLifetime = lifetime;
            return go;
        }

        private static GameObject Splat(string name)
        {
            var go = Ui.Prefab(name, 0, typeof(SpriteRenderer), typeof(SpriteAnimator), typeof(BloodSplat));
            go.GetComponent<SpriteAnimator>().AutoPlay = Anim(go, "Splat", "Splat", 3, 12f, false);
            return go;
        }

        /// <summary>The swarm and its five bots (children with their own sprites).</summary>
        private static GameObject BuildSwarm()
        {
            var go = Ui.Prefab("NanobotSwarm", 0, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(NanobotSwarm));
            go.GetComponent<SpriteRenderer>().sprite = Ui.Art("NanobotSwarm");
            var circle = go.GetComponent<CircleCollider2D>();
            circle.isTrigger = true;
            circle.radius = 0.3f;
            var swarm = go.GetComponent<NanobotSwarm>();
            swarm.InfectionColor = new Color(0.3f, 1f, 0.3f, 1f);
            swarm.Bots = new Transform[5];
            for (int i = 0; i < swarm.Bots.Length; i++)
            {
                var bot = Ui.Node("Bot" + (i + 1), go.transform, typeof(SpriteRenderer));
                bot.GetComponent<SpriteRenderer>().sprite = Ui.Art("Nanobot");
                swarm.Bots[i] = bot.transform;
            }
            return go;
        }
    }
}
