/*
 * Plays a fly-to effect each time the fate level changes. Any tween already running on obj is
 * cancelled first, so repeated triggers restart it. Then obj grows to unit scale and moves to
 * endPos, and is hidden when it arrives. Nothing happens while obj is unassigned.
 */
using UnityEngine;

namespace SoltaVex.Citizens
{
    public class ExpEffect : MonoBehaviour
    {
        [SerializeField] float time = 0.7f;
        [SerializeField] GameObject obj;
        [SerializeField] Transform trans;
        [SerializeField] Transform startPos, endPos;

        void Start()
        {
            ActionsManager.instance.Resources.OnFateLevelChangeCallBack += Move;

        }

        void Move()
        {
            if(obj)
            {
                obj.SetActive(true);
                LeanTween.cancel(obj);
                LeanTween.scale(obj, Vector3.one, time);
                LeanTween.move(obj, endPos, time).setOnComplete(() => { obj.SetActive(false); }).setEaseInSine();
                // Puts trans back at startPos and doubles its scale, the state it starts from on
                // the next trigger.
                trans.position = startPos.position;
                trans.localScale = new Vector3(2, 2, 2);
            }
        }
       
    }
}
