/*
 * Builds a polyline as a mesh of quads, one per pair of consecutive Points, each quad tinted from
 * LineColors, and submits it with Graphics.DrawMesh every frame. LateUpdate rebuilds the mesh only
 * when isChanged sees a camera rotation (UpdateOnCamera) or a changed coordinate sum of the points
 * (UpdateOnChange). SetPosition and SetVertexCount don't rebuild by themselves. With both flags
 * off, only direct calls to the public DrawLine, which appends without clearing, add geometry to
 * the empty mesh built in Awake.
 */
using UnityEngine;

public class GRLineRenderer : MonoBehaviour
{
	public bool useWorldSpace = true;
	public float lineSize = 0.2f;
	/// <summary>
	/// 카메라를 항상 바라보도록 고정.
	/// </summary>
	public bool Billboarding;
	/// <summary>
	/// 카메라의 움직임에 반응하여 업데이트.
	/// </summary>
	public bool UpdateOnCamera;
	/// <summary>
	/// 스케일, 위치의 변화에 따라 반응하여 업데이트.
	/// 성능에 영향이 클 수 있으나, 동적으로 움직이는 데에 사용할 수 있음.
	/// </summary>
	public bool UpdateOnChange;
	/// <summary>
	/// Billboarding이나 UpdateOnCamera에 사용할 카메라.
	/// </summary>
	public Camera cam;
	
	public Material lineMaterial;
	/// <summary>
	/// 점의 위치.
	/// </summary>
	public Vector3[] Points;
	/// <summary>
	/// 점의 색상.
	/// </summary>
	public Color[] LineColors;
	private Quaternion camRotHistory;
	/// <summary>
	/// Sum of all point coordinates from the last check; an edit that keeps the sum equal, e.g. x
	/// +1 and y -1 on one point, goes unnoticed.
	/// </summary>
	private float checkSumHistory;	// check sum of points
	private Mesh ml;
	/// <summary>
	/// 선의 색상 수정.
	/// </summary>
	public void SetColors(int index, Color color) {
		// Resizing discards every existing color whenever the array length no longer matches
		// Points.
		if (LineColors == null || LineColors.Length != Points.Length) LineColors = new Color[Points.Length];
		LineColors[index] = color;
	}
	/// <summary>
	/// 점 위치 수정.
	/// </summary>
	public void SetPosition(int index, Vector3 position) {
		Points[index] = position;
	}
	/// <summary>
	/// 선의 굵기 수정.
	/// </summary>
	public void SetWidth(float w) {
		lineSize = w;
	}
	/// <summary>
	/// 점의 개수 수정.
	/// </summary>
	public void SetVertexCount(int count) {
		// Keeps the first min(old, new) points; slots beyond the old length start at the origin.
		int orgLength = Points.Length;
		Vector3[] PointsTmp = new Vector3[count];
		if(orgLength > 0) {
			if(orgLength > count) {
				for(int i=0;i<count;i++) {
					PointsTmp[i] = Points[i];
				}
			} else {
				for(int i=0;i<orgLength;i++) {
					PointsTmp[i] = Points[i];
				}
			}
		}
		Points = PointsTmp;
	}
	void Awake() {
		Points = new Vector3[0];
		Build();
	}
	private void Build() {
		// Clearing first matters because AddLine appends to the mesh's existing arrays.
		if(ml == null) ml = new Mesh();
		else ml.Clear();
		DrawLine ();
	}
	/// <summary>
	/// 선 그리기.
	/// </summary>
	public void DrawLine() {
		int length = Points.Length;
		if(length < 2) {
			return;
		}
		// N points give N-1 quads, e.g. 4 points give 3 segments, 12 vertices and 18 triangle
		// indices.
		for(int i=1;i<length;i++) {
			Vector3[] quad = MakeQuad(Points[i-1], Points[i], lineSize);
			AddLine(ml, quad, false);
		}
	}
	void LateUpdate() {
		if(isChanged()) Build();
		Draw();
	}
	void Draw() {
		Graphics.DrawMesh(ml, transform.localToWorldMatrix, lineMaterial, 0);
	}
	/// <summary>
	/// 선을 이루는 점들에서부터 체크섬을 세줌.
	/// </summary>
	private float CountCheckSum() {
		int length = Points.Length;
		float check = 0;
		for(int i=0;i<length;i++) {
			check += Points[i].x + Points[i].y + Points[i].z;
		}
		return check;
	}
	/// <summary>
	/// 백업된 카메라 로테이션, 체크섬과 검사하여 변경 여부을 알아냄.
	/// </summary>
	private bool isChanged() {
		bool result = false;
		if(UpdateOnCamera) {
			// Compared with the rotation saved on the previous call; cam must be assigned while
			// UpdateOnCamera is on.
			if(cam.transform.rotation != camRotHistory) result = true;
		}
		// Rotation is read every frame even with UpdateOnCamera off, whenever cam is assigned.
		if(cam != null) camRotHistory = cam.transform.rotation;
		
		if(UpdateOnChange) {
			float checkSum = CountCheckSum();
			if(checkSum != checkSumHistory) result = true;
			checkSumHistory = checkSum;
		}
		return result;
	}
	private Vector3[] MakeQuad(Vector3 s, Vector3 e, float w) {
		// w becomes the half-width, so the quad spans w on each side of the segment.
		w /= 2;
		Vector3[] q = new Vector3[4];
		Vector3 directionV3;
		
		// Billboarding offsets perpendicular to both the view direction and the segment so the
		// strip faces the camera. Otherwise the offset lies in the plane of s, e and the world
		// origin, and is zero, collapsing the quad, when the three are collinear.
		if(Billboarding) directionV3 = -Vector3.Cross(cam.transform.forward, e - s);
		else {
			Vector3 side = Vector3.Cross(s, e);
			directionV3 = Vector3.Cross(side, e - s);
		}
		
		directionV3.Normalize();
		// Corners are computed in world space and converted to this transform's local space,
		// because Draw applies localToWorldMatrix again.
		q[0] = transform.InverseTransformPoint(s + directionV3 * w);
		q[1] = transform.InverseTransformPoint(s + directionV3 * -w);
		q[2] = transform.InverseTransformPoint(e + directionV3 * w);
		q[3] = transform.InverseTransformPoint(e + directionV3 * -w);
		return q;
	}
	
	private void AddLine(Mesh m, Vector3[] quad, bool tmp, Color color = new Color()) {
		int p = m.uv.Length;
		int vc = m.vertices.Length;
		int tc = m.triangles.Length;
		Vector2[] uvs = m.uv;
		Vector3[] vertices = m.vertices;
		int[] triangles = m.triangles;
		
		// With tmp false every array grows by one quad (4 uvs, 4 vertices, 6 indices); with tmp
		// true the last quad is overwritten instead.
		if(!tmp || p == 0) {
			uvs = resizeUvs(uvs, 4);
		} else { p -= 4; }
		if(!tmp || vc == 0) {
			vertices = resizeVertices(vertices, 4);
		} else { vc -= 4; }
		if(!tmp || tc == 0) {
			triangles = resizeTraingles(triangles, 6);
		} else { tc -= 6; }
		
		uvs[p] = new Vector2(0.001f, 0.001f);
		uvs[p + 1] = new Vector2(0.999f, 0.001f);
		uvs[p + 2] = new Vector2(0.001f, 0.999f);
		uvs[p + 3] = new Vector2(0.999f, 0.999f);
		
		vertices[vc] = quad[0];
		vertices[vc + 1] = quad[1];
		vertices[vc + 2] = quad[2];
		vertices[vc + 3] = quad[3];
		
		// Two triangles, (0,1,2) and (1,3,2), cover the quad's four corners.
		triangles[tc] = vc;
		triangles[tc + 1] = vc + 1;
		triangles[tc + 2] = vc + 2;
		triangles[tc + 3] = vc + 1;
		triangles[tc + 4] = vc + 3;
		triangles[tc + 5] = vc + 2;
		m.vertices = vertices;
		m.uv = uvs;
		m.triangles = triangles;
		
		int idx = 0;
		// Every quad's colors are rewritten on each call, the k-th group of four vertices taking
		// LineColors[k], so LineColors needs an entry per segment.
		Color[] colors = m.colors.Length == 0 ? new Color[vertices.Length] : m.colors;
		for(int i=0;i<colors.Length;i+=4) {
			colors[i] = LineColors[idx];
			colors[i + 1] = LineColors[idx];
			colors[i + 2] = LineColors[idx];
			colors[i + 3] = LineColors[idx];
			idx++;
		}
		
		m.colors = colors;
		m.RecalculateBounds();
	}
	/// <summary>
	/// Returns a copy of the array with ns extra default slots at the end.
	/// </summary>
	Vector3[] resizeVertices(Vector3[] ovs, int ns) {
		var nvs = new Vector3[ovs.Length + ns];
		for(var i = 0;i < ovs.Length;i++) nvs[i] = ovs[i];
		return nvs;
	}
	Vector2[] resizeUvs(Vector2[] ovs, int ns) {
		var nvs = new Vector2[ovs.Length + ns];
		for(var i = 0;i < ovs.Length;i++) nvs[i] = ovs[i];
		return nvs;
	}
	int[] resizeTraingles(int[] ovs, int ns) {
		var nvs = new int[ovs.Length + ns];
		for(var i = 0;i < ovs.Length;i++) nvs[i] = ovs[i];
		return nvs;
	}
	private void DrawRandCube() {
		print("Draw Rand Cube");
	    int bar = 300;
		var o = new Vector3(0f, 0f, 0f);
	    for (var i = 0; i < bar; i++)
	    {
			var distance = new Vector3( Random.Range(-10, 10), Random.Range(-10, 10), Random.Range(-10, 10));
			var quad2 = MakeQuad(o, distance, lineSize);
			AddLine(ml, quad2, false);
		}

	}
}
