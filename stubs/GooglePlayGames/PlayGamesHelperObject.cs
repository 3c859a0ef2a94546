// Stand-in for the Play Games plugin's hidden helper object (the plugin is not here): kept across scene loads, it
// stands for the service's push, looking at the shared folder every half second of game time.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesHelperObject : MonoBehaviour
    {
        float mNextPoll;

        void Update()
        {
            if (Time.time < mNextPoll)
                return;
            mNextPoll = Time.time + 0.5f;
            PlayGamesPlatform.Poll();
        }
    }
}
