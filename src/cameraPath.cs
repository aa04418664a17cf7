/*
 * Moves this object along movePath while lookTarget travels lookPath, and the object keeps facing
 * the matching point. Both paths are driven by one shared percentage, which an iTween value tween
 * raises from 0 to 1 over runTime after delayTime.
 */
using UnityEngine;

public class cameraPath : MonoBehaviour
{
    public Transform[] movePath;
    public Transform[] lookPath;
    public Transform lookTarget;
    public float runTime;
    public iTween.EaseType mtype;
    public float delayTime;
    private float percentage;
    public GameObject target = null;

    void OnDrawGizmos()
    {
        iTween.DrawPath(movePath, Color.magenta);
        iTween.DrawPath(lookPath, Color.cyan);
        Gizmos.color = Color.black;
        Gizmos.DrawLine(transform.position, lookTarget.position);
    }
    
    void OnEnable()
    {
		if(null != target){
			target.SetActive(true);
		}
    }
    
    void Start()
    {
        SlideTo();
    }

    void Update()
    {
        // Runs every frame even before the tween starts, so both objects sit at their paths' start
        // until delayTime has passed.
        iTween.PutOnPath(this.gameObject, movePath, percentage);
        iTween.PutOnPath(lookTarget, lookPath, percentage);
        transform.LookAt(iTween.PointOnPath(lookPath, percentage));
    }

    void SlideTo()
    {

        // Stops any earlier tween on this object before starting a new one, so two tweens never
        // feed SlidePercentage at once.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash(
                           "delay", delayTime,
                           "from", 0,
                           "to", 1,
                           "time", runTime,
                           "easetype", mtype,
                           "onupdate", "SlidePercentage"
                       ));

    }

    private void SlidePercentage(float p)
    {
        percentage = p;
    }

}
