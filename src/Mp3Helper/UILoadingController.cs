/*
 * Shows or hides its GameObject and, while shown, runs a coroutine that cycles the label through
 * one, two and three trailing dots once per second. show(false) deactivates the object, which in
 * Unity stops its coroutines, and clears isShow, which also ends the loop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Mp3Helper
{
    public class UILoadingController : MonoBehaviour
    {
        [SerializeField] private Text txtLoading;

        /// <summary>
        /// Built once and yielded on every tick, so each pass waits one second without making a new
        /// WaitForSeconds.
        /// </summary>
        private readonly WaitForSeconds seconds = new WaitForSeconds(1);
        bool isShow = false;
        public void show(bool _isShow)
        {
            this.gameObject.SetActive(_isShow);
            isShow = _isShow;
            if (_isShow)
            {
                StartCoroutine(animationLoading());
            }
        }

        IEnumerator animationLoading()
        {
            int i = 0;
            while (isShow)
            {
                // The step counter modulo 3 picks the dot count, for example step 4 gives 1 and so
                // two dots; it never resets and keeps rising while shown.
                int count = i % 3;
                if (count == 0)
                {
                    txtLoading.text = "Processing .";
                }
                else if (count == 1)
                {
                    txtLoading.text = "Processing ..";
                }
                else if (count == 2)
                {
                    txtLoading.text = "Processing ...";
                }
                Debug.Log("animationLoading " + i);
                i++;
                yield return seconds;
            }
        }
    }
}
