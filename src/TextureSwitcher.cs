/*
 * Swaps the main texture of this object's renderer material between two assigned textures.
 */
using UnityEngine;

public class TextureSwitcher : MonoBehaviour 
{
	public Texture Tex1;
	public Texture Tex2; 
 
	public void SwitchToTex2 ()
	{
 		GetComponent<Renderer>().material.mainTexture = Tex2;
	}
 
	public void  SwitchToTex1 ()
	{
 		GetComponent<Renderer>().material.mainTexture = Tex1;
	}
}
