/*
 * An infection that kills its host when a countdown ends. TransferInfection moves it to a new
 * host, refills the timer and counts a kill. Update must be fed each frame's elapsed time. After
 * the timer expires, each call sets the current host's health to -1 while a host exists.
 */
using UnityEngine;

namespace ColonialDefense
{
    public class NanobotInfection
    {
        private Monster _currentHost;
        private int _kills;
        private float _timer;
        private float _deathTime;

        public NanobotInfection(Monster initalHost, float timeTillDeath)
        {
            _currentHost = initalHost;
            _deathTime = timeTillDeath;
            _timer = _deathTime;
        }

        public void TransferInfection(Monster newHost)
        {
            _timer = _deathTime;
            _currentHost = newHost;
            _kills++;
        }

        public void Update(float deltaT)
        {
            _timer -= deltaT;
            if (_timer <= 0)
            {
                if (_currentHost != null)
                    _currentHost.Health = -1;
            }
        }
    }
}
