using UnityEngine;
using System.Collections.Generic;

public static class MeshUtils
{
	// 라플라시안 스무스 할 때 주변 정점을 찾는 알고리즘.
	// 정점 벡터 배열과 인덱스를 입력하면, 인접 벡터 배열을 리턴한다.
	// ArrayList를 사용하지 않고, Vector3.Equals를 사용하지 않기 때문에 최적화가 잘 되어있다.
	public static List<Vector3> findAdjacentNeighbors(Vector3[] v, int[] t, Vector3 vertex)
	{   //v = vertices, t = triangle, 입력값

		// Every vertex at the input's position is matched, so seam copies of one point share
		// neighbours. The result is deduplicated by approximate position, and the scan costs
		// vertices × triangles per call.
		List<Vector3> adjacentV = new List<Vector3>(); //주변 버텍스를 저장할 리스트
		List<int> index = new List<int>(); // 통과한 삼각형의 인덱스를 저장할 리스트
		int iterNum = 0;

		for(int i = 0 ; i < v.Length ; i++)
		{
			if(Mathf.Approximately(vertex.x, v[i].x) &&
				Mathf.Approximately(vertex.y, v[i].y) &&
				Mathf.Approximately(vertex.z, v[i].z))
			{
				//Vector3.Equals()로만 검색하면 너무 느리기 때문에(이건 근사치... 거의 3배 정도 빠름)
				//Mathf.Approximately()을 이용해 한번 걸러줌.

				int ad1 = 0; // 삼각형을 이루는 세 점 중 하나(거의)
				int ad2 = 0; // 삼각형을 이루는 세 점 중 하나(거의)
				bool f = false; // 같은 정점을 찾았는지 플래그

				for(int j = 0 ; j < t.Length ; j += 3)
				{	
					// Triangles already used are recorded so each contributes its corners once
					// across all matching copies.
					if(!index.Contains(j))
					{// 삼각형 배열을 탐색하여 입력한 점과 순회  중인 점이 있는지 검색

						ad1 = 0;
						ad2 = 0;
						f = false;

						// If the index repeats within a triangle, the last matching corner decides
						// ad1 and ad2.
						if(i == t[j])
						{
							ad1 = t[j + 1];
							ad2 = t[j + 2];
							f = true;
						}
						if(i == t[j + 1])
						{
							ad1 = t[j];
							ad2 = t[j + 2];
							f = true;
						}
						if(i == t[j + 2])
						{
							ad1 = t[j];
							ad2 = t[j + 1];
							f = true;
						}

						iterNum++;

						if(f == true)
						{
							index.Add(j);

							// The position check keeps duplicated seam vertices from being counted
							// twice in the average.
							if(!isVertexExist(adjacentV, v[ad1]))
							{	
								adjacentV.Add(v[ad1]);
							}
							if(!isVertexExist(adjacentV, v[ad2]))
							{
								adjacentV.Add(v[ad2]);
							}

							f = false;
						}
					}
				}
			}
		}

		return adjacentV;
	}

	public static List<int> findAdjacentNeighborIndexes(Vector3[] v, int[] t, Vector3 vertex)
	{   //v = vertices, t = triangle, 입력값

		// For each position only the first index found is kept, so indices follow the same order
		// as the positions.
		List<int> adjacentVIndexes = new List<int>(); // 근접한 정점들의 인덱스를 저장할 리스트
		List<Vector3> adjacentV = new List<Vector3>(); // 입력 정점과 인접한 정점을 찾아 담을 벡터 리스트
		List<int> index = new List<int>(); // 통과한 삼각형의 인덱스를 저장할 리스트
		int iterNum = 0;

		for(int i = 0 ; i < v.Length ; i++)
		{
			if(Mathf.Approximately(vertex.x, v[i].x) &&
				Mathf.Approximately(vertex.y, v[i].y) &&
				Mathf.Approximately(vertex.z, v[i].z))
			{
				//Vector3.Equals()로만 검색하면 너무 느리기 때문에(이건 근사치... 거의 3배 정도 빠름)
				//Mathf.Approximately()을 이용해 한번 걸러줌.

				int ad1 = 0; // 삼각형을 이루는 세 점 중 하나(거의)
				int ad2 = 0; // 삼각형을 이루는 세 점 중 하나(거의)
				bool f = false; // 같은 정점을 찾았는지 플래그

				for(int j = 0 ; j < t.Length ; j += 3)
				{	
					if(!index.Contains(j))
					{// 삼각형 배열을 탐색하여 입력한 점과 순회  중인 점이 있는지 검색

						ad1 = 0;
						ad2 = 0;
						f = false;

						if(i == t[j])
						{
							ad1 = t[j + 1];
							ad2 = t[j + 2];
							f = true;
						}
						if(i == t[j + 1])
						{
							ad1 = t[j];
							ad2 = t[j + 2];
							f = true;
						}
						if(i == t[j + 2])
						{
							ad1 = t[j];
							ad2 = t[j + 1];
							f = true;
						}

						iterNum++;

						if(f == true)
						{
							index.Add(j);

							if(!isVertexExist(adjacentV, v[ad1]))
							{
								adjacentVIndexes.Add(ad1);
								adjacentV.Add(v[ad1]);
							}
							if(!isVertexExist(adjacentV, v[ad2]))
							{
								adjacentVIndexes.Add(ad2);
								adjacentV.Add(v[ad2]);
							}

							f = false;
						}
					}
				}
			}
		}

		return adjacentVIndexes;
	}


	//Fast!!! 인접한 버텍스
	private static bool isVertexExist(List<Vector3> adjacentV, Vector3 v)
	{
		bool f = false;
		foreach(Vector3 t in adjacentV)
		{	
			if(Mathf.Approximately(t.x, v.x) && Mathf.Approximately(t.y, v.y) && Mathf.Approximately(t.z, v.z))
				{
					f = true;
					break;
				}
		}

		return f;
	}
}
//라플라시안 안에 스무스 코드가 있음.
public class SmoothFilter
{
	public static Vector3[] laplacianFilter(Vector3[] sv, int[] t)
	{   
		Vector3[] q = new Vector3[sv.Length];
		List<Vector3> adv = new List<Vector3>();

		float axisX = 0;
		float axisY = 0;
		float axisZ = 0;

		for(int i = 0 ; i < sv.Length ; i++)
		{
			//라플라시안 로직 - 현재 정점의 주변 정점을 리스트 형태로 읽어옴.
			//한 mesh의 경우 최대 30개 안쪽의 주변 정점을 읽어옴.
			adv = MeshUtils.findAdjacentNeighbors(sv, t, sv[i]);

			// A vertex in no triangle is skipped and its q entry stays Vector3.zero.
			if(adv.Count == 0)
				continue;

			// Neighbours (0,0,0), (2,0,0) and (1,3,0) average to (1,1,0).
			axisX = 0; axisY = 0; axisZ = 0; //xyz초기화

			// 주변 정점의 xyz 좌표를 각각 더해줌
			for(int j = 0 ; j < adv.Count ; j++ )
			{
				axisX += adv[j].x;
				axisY += adv[j].y;
				axisZ += adv[j].z;
			}

			//주변 정점의 좌표값을 더해준 뒤 한 정점이 가지고 있는 주변 정점의 개수로 나눠줌
			q[i].x = axisX / adv.Count;
			q[i].y = axisY / adv.Count;
			q[i].z = axisZ / adv.Count;
		}

		return q;
	}

	/// <summary>
	/// Applies the Laplacian, then pushes each point back by beta of its own displacement plus (1 -
	/// beta) of its neighbours' mean displacement.
	/// </summary>
	public static Vector3[] hcFilter(Vector3[] sv, Vector3[] pv, int[] t, float alpha, float beta)
	{
		Vector3[] q = new Vector3[sv.Length];
		Vector3[] b = new Vector3[sv.Length];

		//라플라시안을 적용함.
		q = laplacianFilter(sv, t);

		for( int i = 0 ; i < q.Length ; i++)
		{
			// The alpha terms blend pv[i] and sv[i], and b[i] is q[i] minus that blend.
			b[i].x = q[i].x - (alpha * pv[i].x + (1f - alpha) * sv[i].x);
			b[i].y = q[i].y - (alpha * pv[i].y + (1f - alpha) * sv[i].y);
			b[i].z = q[i].z - (alpha * pv[i].z + (1f - alpha) * sv[i].z);
		}

		List<int> adv;
		float axisX = 0; float axisY = 0; float axisZ = 0; //xyz초기화

		for(int i = 0 ; i < b.Length ; i++)
		{
			// Indices come from sv, so the neighbours are the same as those used by
			// laplacianFilter.
			adv = MeshUtils.findAdjacentNeighborIndexes(sv, t, sv[i]);
			axisX = 0; axisY = 0; axisZ = 0; //xyz초기화

			for(int k = 0 ; k < adv.Count ; k++)
			{
				axisX += b[adv[k]].x;
				axisY += b[adv[k]].y;
				axisZ += b[adv[k]].z;
			}

			// With beta 0.5, b[i].x = 0.2 and a neighbour mean of 0.4, x moves back by 0.1 + 0.2 =
			// 0.3.
			q[i].x -= (beta * b[i].x) + ((1 - beta) / adv.Count * axisX);
			q[i].y -= (beta * b[i].y) + ((1 - beta) / adv.Count * axisY);
			q[i].z -= (beta * b[i].z) + ((1 - beta) / adv.Count * axisZ);
		}

		return q;
	}


}
