/*
 * Pushes balls away from a round bumper and animates each hit. When a Ball-tagged collider touches
 * it, it applies a fixed force along the line from the bumper's centre to the ball, squashes the
 * bumper, and swaps its texture for 0.15 s. Update eases the scale back and keeps the sphere
 * collider in proportion to it.
 */
using UnityEngine;
using System.Collections;

public class BouncerScript : MonoBehaviour {
	const float bounceForce = 400;
	SphereCollider sphereCollider;
	Vector3 defaultScale = Vector3.one;
	float meshToColliderScale = 1;

	void Awake () {
		defaultScale = transform.localScale;
		sphereCollider = gameObject.GetComponent<SphereCollider>();
		// Ties the collider radius to the X scale: with radius 0.5 at scale 1, the squash to 0.16
		// gives a radius of 0.08.
		meshToColliderScale = sphereCollider.radius / defaultScale.x;
	}

	void OnCollisionEnter (Collision collision) {
		if (collision.collider.tag.Equals("Ball")) {
			// The force does not depend on impact speed; only its direction comes from the two
			// positions.
			Vector3 force = collision.collider.transform.position - transform.position;
			force.Normalize();
			force *= bounceForce;
			collision.collider.rigidbody.AddForceAtPosition(force, collision.collider.transform.position);
			transform.localScale = new Vector3(0.16f, 1, 0.16f);
			StartCoroutine(showBounceTexture());

			SFXControllerScript.instance.playSFX(AudioSFX.BouncerHit, audio);
		}
	}

	void Update () {
		transform.localScale = Vector3.Lerp(transform.localScale, defaultScale, Time.deltaTime * 6);
		sphereCollider.radius = transform.localScale.x * meshToColliderScale;
	}

	IEnumerator showBounceTexture () {
		TPMeshTexture tpMesh = GetComponent<TPMeshTexture>();
		tpMesh.texture = "ColliderActivated.png";
		tpMesh.applayUV();
		yield return new WaitForSeconds(0.15f);
		tpMesh.texture = "Collider.png";
		tpMesh.applayUV();
	}
}
