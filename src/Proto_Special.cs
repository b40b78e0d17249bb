/*
 * Calls onEnd and deactivates its object once layer 0's animation state reaches normalized time 1;
 * this is checked every frame.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Proto_Special : MonoBehaviour
{
	private Animator animator;

	public event OnEnd onEnd;

	void Start () {
		animator = GetComponent<Animator>();
	}

	void Update ()
	{

		if (animator == null)
			return;

		if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
		{
			onEnd();
			this.gameObject.SetActive(false);

		}
	}

	public delegate void OnEnd();
}
