/*
 * Button handler component: OnClick sets the target object's active state to the enable field, so
 * it either shows or hides that object.
 */
using UnityEngine;

namespace AndroidGoodiesExamples
{

    public class EnableOnClick : MonoBehaviour
    {
        public bool enable = false;
        public GameObject target;

        public void OnClick()
        {
            target.SetActive(enable);
        }
    }
}
