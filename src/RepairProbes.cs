/*
 * On start, replaces every baked light probe with a flat ambient term plus contributions from the
 * listed directional and point lights, then assigns the edited array back to the scene's probes.
 */
using UnityEngine;

public class RepairProbes : MonoBehaviour {
	public Color m_Ambient;
	public Light[] m_Lights;
	// Use this for initialization
	void Start () {
		if ( LightmapSettings.lightProbes != null &&
			LightmapSettings.lightProbes.count > 0 &&
			LightmapSettings.lightProbes.bakedProbes.Length > 0 )
		{
			var probes = LightmapSettings.lightProbes.bakedProbes;
			var positions = LightmapSettings.lightProbes.positions;
			int count = LightmapSettings.lightProbes.count;

			for ( int i = 0; i < count; ++i )
				probes[i].Clear();

			for ( int i = 0; i < count; ++i )
				probes[i].AddAmbientLight( m_Ambient );

			foreach ( var light in m_Lights )
			{
				if ( light.type == LightType.Directional )
				{
					for ( int i = 0; i < count; ++i )
						probes[i].AddDirectionalLight( -light.transform.forward, light.color, light.intensity );
				}
				else if ( light.type == LightType.Point )
				{
					for ( int i = 0; i < count; ++i )
						SHAddPointLight( positions[i], light.transform.position, light.range, light.color, light.intensity, ref probes[i] );
				}
			}

			LightmapSettings.lightProbes.bakedProbes =  probes;
		}
	}

	void SHAddPointLight( Vector3 probePosition, Vector3 position, float range, Color color, float intensity, ref UnityEngine.Rendering.SphericalHarmonicsL2 sh )
	{
		var dir = position - probePosition;
		// At zero distance the factor is 1; at a distance equal to range it is 1/26, about 0.038.
		float atten = 1.0f / ( 1.0f + 25.0f * dir.sqrMagnitude / ( range * range ) );
		sh.AddDirectionalLight( dir.normalized, color, intensity * atten );
	}
}
