/*
 * Unity component with a public speed field that inspects 2D collisions for objects tagged Bingo.
 */
using UnityEngine;

public class BingoBall : MonoBehaviour {

	public float speed = 200.0f;

	void Start () {
	
	}
	
	void Update () {

	}

	/// <summary>
	/// Unity calls this when a 2D collision starts, and the check compares the other object's tag
	/// string exactly.
	/// </summary>
	void OnCollisionEnter2D(Collision2D other)
	{
		if(other.gameObject.tag == "Bingo")
		{
		}
	}

}
