/*
 * Reapplies stored lightmap settings when the object loads. Awake copies each serialized entry's
 * lightmap index and scale-offset onto its renderer, and does nothing when the list is null or
 * empty. This code does not read the serialized m_Lightmaps textures.
 */
using System;
using UnityEngine;

public class TALDEVANLightMapBake : MonoBehaviour
	{
	[SerializeField]
	private RendererInfo[] m_RendererInfo;
	[SerializeField]
	private Texture2D[] m_Lightmaps;

	private void Awake()
		{
		if (m_RendererInfo == null || m_RendererInfo.Length == 0)
			{
			return;
			}
		for (int i = 0; i < m_RendererInfo.Length; i++)
			{
			RendererInfo lRendererInfo = m_RendererInfo[i];
			lRendererInfo.renderer.lightmapIndex = lRendererInfo.lightmapIndex;
			lRendererInfo.renderer.lightmapScaleOffset = lRendererInfo.lightmapOffsetScale;
			}
		}


	[Serializable]
	[ExecuteInEditMode]
	private struct RendererInfo
		{
		public Renderer renderer;
		public int lightmapIndex;
		public Vector4 lightmapOffsetScale;
		}
	}
