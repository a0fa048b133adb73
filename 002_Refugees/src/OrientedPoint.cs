using UnityEngine;


//변환된 정점의 위치와 회전값을 지니고 있음.
//자세한 사항은 http://www.catlikecoding.com/unity/tutorials/curves-and-splines 참조.
//지금 하는 스컬쳐링 로직에서는 필요가 없음.
public struct OrientedPoint {
	public Vector3 position;
	public Quaternion rotation;

	//위치와 회전값을 동시에 넣어줌
	public OrientedPoint (Vector3 position, Quaternion rotation) {
		this.position = position;
		this.rotation = rotation;
	}

	//해당 점을 로컬에서 월드로 변환
	public Vector3 LocalToWorld (Vector3 point) {
		// Applies rotation, then translation.
		return position + rotation * point;
	}

	//월드에서 로컬로 변환
	public Vector3 WorldToLocal (Vector3 point) {
		// Inverse of LocalToWorld, so WorldToLocal(LocalToWorld(p)) returns p up to float
		// rounding.
		return Quaternion.Inverse(rotation) * (point - position);
	}

	//로컬을 월드로 회전
	public Vector3 LocalToWorldDirection (Vector3 dir) {
		// Directions take rotation only, never the translation.
		return rotation * dir;
	}
}
