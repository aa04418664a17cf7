/*
 * Plays a one-shot flash on every renderer under this object: BlinkNow resets the level to zero,
 * then each frame raises "_FlashAmount" by speed per second until it reaches max, then writes zero
 * and stops.
 */
using UnityEngine;

public class Blink : MonoBehaviour {

	private bool animate;
	public float speed = 3f;
	public float max = 0.65f;
	private Renderer[] renders;

	private float  t = 1.0f;

    public bool IsBlink
    {
        get { return animate; }
    }

	// Use this for initialization
	void Start () {
		renders = GetComponentsInChildren<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if(!animate){
			return;
		}
		if(t<max){
			t+=Time.deltaTime * speed;
			foreach(var render in renders){
				render.material.SetFloat("_FlashAmount", t);
			}
		}else{
			foreach(var render in renders){
				render.material.SetFloat("_FlashAmount", 0);
			}
			animate = false;
		}
	}

	public void BlinkNow(){
		t = 0;
		animate = true;
	}
}
