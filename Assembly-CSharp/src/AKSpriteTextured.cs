/*
 * Adds a texture region and a tint to the quad, mapping the UV rectangle onto the corners in
 * vertex order and reapplying it whenever the triangles are rebuilt.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[ExecuteInEditMode]
public class AKSpriteTextured : AKSprite {
	public float TX = 0.0f;
	public float TY = 0.0f;
	public float TW = 1.0f;
	public float TH = 1.0f;
	
	protected override void _Start() {
		base._Start();
		
		// Runs after base._Start, so the four vertices already exist.
		SetTextureRect(TX,TY,TW,TH);
		OnTrianglesChange += (object s, EventArgs e) => { SetTextureRect(TX,TY,TW,TH); };
	}
	
	void Start () {
		_Start();
	}
	
	void Update () {

	}
	
	public void SetTextureRect(float tx, float ty, float tw, float th) {
		TX = tx;
		TY = ty;
		TW = tw;
		TH = th;
		
		Mesh mesh = GetMesh();
		
		// UVs must match the vertex count, so nothing is written until SetTriangles has built the
		// quad.
		if(mesh.vertexCount==4) {
			Vector2[] uv = new Vector2[] {
				new Vector2(TX,TY),
				new Vector2(TX+TW,TY),
				new Vector2(TX+TW,TY+TH),
				new Vector2(TX,TY+TH)
			};
			mesh.uv =uv;
		}
	}
	
	public void SetColor(Color32 tc) {
		Mesh mesh = GetMesh();
		if(mesh.vertexCount==4) {
			mesh.colors = new Color[] {tc, tc, tc, tc};
		}
	}
}
