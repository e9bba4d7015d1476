/*
 * A swarm that drifts toward the nearest enemy monster, infects it on contact, then dives its bots
 * into it and removes itself. Start caches the bot renderers, scatters the bots on a ring, and
 * starts Swarm for the bots' local wandering and MoveToFirstHost to steer the whole swarm. On
 * contact, MoveToFirstHost stops every coroutine, Swarm included, and starts SwarmInfect.
 * SwarmInfect flies each bot to the target and hands it to SwarmFade. The swarm destroys itself
 * once all bots arrive or the target disappears.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ColonialDefense
{
    public class NanobotSwarm : MonoBehaviour
    {
        public Color InfectionColor;
        public float SwarmKillDelay = 3f;
        public Transform[] Bots;

        private bool _canInfect = true;
        private Monster _target;
        private Collider2D _collider;
        private SpriteRenderer _sprite;
        private int _infectionCount;
        private SpriteRenderer[] _botSprites;

        public float SwarmMoveSpeed = 2f;
        public float SwarmRadius = 1.5f;
        public float BotAcceptenceRadius = 0.5f;
        public float BotTurnRate = 2f;
        public float BotSpeed = 4f;
        public float BotInfectDiveSpeed = 4f;

        /// <summary>
        /// These per-bot arrays are indexed like Bots. Offsets and targets are local positions
        /// relative to the swarm, so the bots travel with it.
        /// </summary>
        private Vector3[] _botOffsets;
        private Vector3[] _botTargets;
        private Vector3[] _botDirections;
        /// <summary>
        /// Per-bot progress of turning toward the current target, used as the Lerp factor. It
        /// resets to 0 whenever a new target is chosen.
        /// </summary>
        private float[] _botTurns;

        void Start()
        {
            _collider = GetComponent<Collider2D>();
            _sprite = GetComponent<SpriteRenderer>();
            _botSprites = new SpriteRenderer[Bots.Length];
            for (int i = 0; i < Bots.Length; ++i)
            {
                _botSprites[i] = Bots[i].GetComponentInChildren<SpriteRenderer>();
            }

            StartSwarm();
            StartCoroutine(MoveToFirstHost());
        }

        /// <summary>
        /// Replaces _target, which the movement coroutines steer toward, and tints the monster with
        /// InfectionColor through Infect with a null first argument.
        /// </summary>
        public void InfectMonster(Monster target)
        {
            _infectionCount++;
            _target = target;
            target.Infect(null, InfectionColor);
        }

        /// <summary>
        /// Kills the host only if, after SwarmKillDelay, it still exists and is still the swarm's
        /// target, then removes the swarm. Retargeting in the meantime cancels the kill.
        /// </summary>
        private IEnumerator KillHostAfterDelay(Monster hostTarget)
        {
            yield return new WaitForSeconds(SwarmKillDelay);

            if (hostTarget != null && _target == hostTarget)
            {
                hostTarget.Health = -1;
                Destroy(gameObject);
            }
        }

        private IEnumerator MoveToFirstHost()
        {
            bool reachedHost = false;
            while (!reachedHost)
            {
                // Yields first, so the earliest check runs one frame after Start. While there is
                // no target, FindClosestMonster is retried every frame.
                yield return null;

                if (_target == null)
                {
                    _target = FindClosestMonster();
                    continue;
                }

                // The swarm moves straight at the target at SwarmMoveSpeed units per second. At 2
                // units/s and 60 fps that is about 0.033 units per frame.
                Vector3 dir = (_target.transform.position - transform.position).normalized;
                transform.position += dir * SwarmMoveSpeed * Time.deltaTime;

                // Contact means the target's collider overlaps a circle of SwarmRadius around the
                // swarm centre. That is the same radius the bots wander on.
                Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, SwarmRadius);
                foreach (Collider2D hit in hits)
                {
                    if (hit.gameObject == _target.gameObject)
                    {
                        _target.Infect(null, InfectionColor);

                        // This stops Swarm so the bots' local wandering no longer overrides the
                        // world-space dive in SwarmInfect.
                        StopAllCoroutines();
                        StartCoroutine(SwarmInfect(_target.gameObject));

                        reachedHost = true;
                        break;
                    }
                }
            }
        }

        private IEnumerator MoveToSecondaryHosts()
        {
            while (true)
            {
                if (_target != null)
                {
                    Vector3 dir = (_target.transform.position - transform.position).normalized;
                    transform.position += dir * SwarmMoveSpeed * Time.deltaTime;
                }
                else
                {
                    Destroy(gameObject);
                }

                yield return null;
            }
        }

        private void StartSwarm()
        {
            _botOffsets = new Vector3[Bots.Length];
            _botTargets = new Vector3[Bots.Length];
            _botDirections = new Vector3[Bots.Length];
            _botTurns = new float[Bots.Length];

            for (int i = 0; i < Bots.Length; ++i)
            {
                _botTurns[i] = 0;
                // Normalizing a random point inside the unit circle puts it on the circle edge.
                // Both the start point and the first target therefore lie on a ring of radius
                // SwarmRadius (1.5 by default), and the initial heading points straight from one
                // to the other.
                _botOffsets[i] = UnityEngine.Random.insideUnitCircle.normalized * SwarmRadius;
                Bots[i].localPosition = _botOffsets[i];
                _botTargets[i] = UnityEngine.Random.insideUnitCircle.normalized * SwarmRadius;
                _botDirections[i] = (_botTargets[i] - _botOffsets[i]).normalized;
            }

            StartCoroutine(Swarm());
        }

        private IEnumerator Swarm()
        {
            while (true)
            {
                // Turn progress grows by BotTurnRate per second. With a rate of 2, a bot reaches
                // its full heading toward a new target 0.5 s after choosing it, since the factor
                // is clamped at 1.
                float frameTurn = Time.deltaTime * BotTurnRate;

                for (int i = 0; i < Bots.Length; ++i)
                {
                    Vector3 toTarget = _botTargets[i] - _botOffsets[i];
                    float dist = toTarget.magnitude;
                    // A bot within BotAcceptenceRadius (0.5) of its target picks a new ring point
                    // and restarts its turn.
                    if (dist < BotAcceptenceRadius)
                    {
                        ComputeNewBotTarget(i);
                        toTarget = _botTargets[i] - _botOffsets[i];
                    }

                    _botTurns[i] += frameTurn;

                    toTarget.Normalize();
                    // Blends the old heading into the direction of the target. Halfway between two
                    // unit vectors the result is shorter than 1, so a bot slows down mid-turn.
                    _botDirections[i] = Vector3.Lerp(_botDirections[i], toTarget, Mathf.Clamp01(_botTurns[i]));

                    _botOffsets[i] += _botDirections[i] * BotSpeed * Time.deltaTime;
                    Bots[i].localPosition = _botOffsets[i];
                }

                yield return null;
            }
        }

        private IEnumerator SwarmInfect(GameObject target)
        {
            // toGo counts the bots still diving. The loop ends once each bot has been handed to
            // SwarmFade.
            int toGo = Bots.Length;

            bool[] isDone = new bool[Bots.Length];
            for (int i = 0; i < Bots.Length; ++i)
            {
                isDone[i] = false;
            }

            while (toGo > 0)
            {
                // Unity's == null is also true for a destroyed object, so a host killed mid-dive
                // ends the whole swarm.
                if (target == null)
                {
                    UnityEngine.Object.DestroyObject(gameObject);
                    yield break;
                }

                for (int i = 0; i < Bots.Length; ++i)
                {
                    if (isDone[i])
                        continue;

                    Transform bot = Bots[i];

                    Vector3 toTarget = target.transform.position - bot.position;

                    float length = toTarget.magnitude;

                    float maxMove = Time.deltaTime*BotInfectDiveSpeed;
                    // A bot has arrived when one frame's step (BotInfectDiveSpeed * deltaTime,
                    // about 0.067 at 4 units/s and 60 fps) would reach or pass the target. It
                    // still takes that step this frame, and from then on SwarmFade pins it to the
                    // target.
                    if (maxMove > length)
                    {
                        StartCoroutine(SwarmFade(target, bot, _botSprites[i]));
                        toGo--;
                        isDone[i] = true;
                    }

                    Vector3 dir = toTarget.normalized;

                    bot.position += dir * maxMove;
                }

                yield return null;
            }

            // Destroying the swarm also ends any SwarmFade coroutines still running, since they
            // are hosted by this component.
            UnityEngine.Object.DestroyObject(gameObject);
        }

        private IEnumerator SwarmFade(GameObject target, Transform bot, SpriteRenderer botSprite)
        {
            Color color = botSprite.color;
            // time falls by 2 per second, so alpha fades from 1 to 0 in about 0.5 s while the bot
            // follows the target each frame.
            float time = 1;
            while (time > 0)
            {
                // Unity's implicit bool is false once the target has been destroyed. The bot is
                // then removed at once.
                if (!target)
                {
                    Destroy(bot.gameObject);
                    yield break;
                }

                time -= Time.deltaTime*2;
                color.a = time;
                botSprite.color = color;
                bot.position = target.transform.position;

                yield return null;
            }

            Destroy(bot.gameObject);
        }

        private void ComputeNewBotTarget(int botID)
        {
            Vector3 pos = UnityEngine.Random.insideUnitCircle.normalized * SwarmRadius;
            _botTurns[botID] = 0;

            _botTargets[botID] = pos;
        }

        /// <summary>
        /// A linear scan over the living monsters that skips non-enemies. The strict &lt; keeps the
        /// first of equally close monsters, and the result is null when no enemy exists.
        /// </summary>
        private Monster FindClosestMonster()
        {
            float minDist = float.MaxValue;
            Monster target = null;

            foreach (Monster monster in MonsterManager.Instance.LivingMonsters)
            {
                if (!monster.IsEnemy)
                    continue;

                float dist = Vector3.Distance(transform.position, monster.transform.position);
                if (dist < minDist)
                {
                    target = monster;
                    minDist = dist;
                }
            }

            return target;
        }
    }
}
