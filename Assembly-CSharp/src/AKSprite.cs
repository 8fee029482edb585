/*
 * Builds a flat quad mesh for the object, creating the mesh and a vertex-colour material on first
 * use. Start runs the overridable _Start, which lays out the quad from the public fields.
 * SetTriangles rebuilds it later and then raises OnTrianglesChange so subclasses can refresh data
 * tied to the vertices.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class AKSprite : MonoBehaviour {
	private MeshFilter	_meshFilter;
	protected Mesh		_mesh;
	
	public float WX = -0.5f;
	public float WY = -0.5f; //bottom
	public float WW = 1.0f;
	public float WH = 1.0f;
	
	protected event EventHandler OnTrianglesChange;
	
	protected virtual void _Start() {
		SetTriangles(WX,WY,WW,WH);
	}
	
	void Start () {
		_Start();
	}
	
	void Update () {
	}
	
	protected Mesh GetMesh() {
		// The mesh is created once and reused by every later call.
		if(!_mesh) {
			GetMaterial();
			// turn off all shadow casting/receiving related stuff for UI
			renderer.castShadows = false;
			renderer.receiveShadows = false;
			_meshFilter = GetComponent<MeshFilter>();
			_meshFilter.mesh = new Mesh();
			_mesh = _meshFilter.mesh;
		}
		return _mesh;
	}
	
	protected virtual Material GetMaterial() {
		Shader vertexColorShader = Shader.Find("tk2d/BlendVertexColor");
		if(!renderer.material) {
			renderer.material = new Material(vertexColorShader);
		}
		return renderer.material;	
	}
	
	public virtual void SetTriangles(float wx, float wy, float ww, float wh) {
		WX = wx;
		WY = wy;
		WW = ww;
		WH = wh;
		
		Mesh mesh = GetMesh();
		
		// Corners run bottom-left, bottom-right, top-right, top-left; with the defaults this is a
		// unit square centred on the origin, from (-0.5,-0.5) to (0.5,0.5).
		Vector3[] verts = new Vector3[] {
			new Vector3(WX,WY,0.0f),
			new Vector3(WX+WW,WY,0.0f),
			new Vector3(WX+WW,WY+WH,0.0f),
			new Vector3(WX,WY+WH,0.0f)
		};
		// Two triangles sharing the 0–2 diagonal cover the whole quad.
		int[] tris = new int[] {
			0, 1, 2,
			2, 3, 0
		};
		mesh.vertices = verts;
		mesh.triangles = tris;
		
		//notify of change (used in AKSpriteTextured)
		if(OnTrianglesChange != null)
			OnTrianglesChange(this, EventArgs.Empty);
	}
	
	private void SetTexture() {
		
	}
}
