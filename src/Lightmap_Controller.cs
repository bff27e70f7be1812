/*
 * Switches the scene's baked lighting between presets, each pairing a type with lightmap textures
 * and an optional skybox. LoadLM, by type name or list index, runs the steps in order: it enables
 * only the objects under LightRoot named for the chosen type, loads that preset's light probe data
 * from a binary resource, installs its lightmap as the only one, and sets its skybox.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Lightmap_Controller : SingletonTemporary<Lightmap_Controller>{

    public GameObject LightRoot;

    [System.Serializable]
    public class LightmapSet
    {
        public _LigtmapType LightmapType;
        public Material Skybox;
        public Texture2D IntensityLightmap, DirectionLightmap;
    }

    public List<LightmapSet> Lightmaps = new List<LightmapSet>();

    public enum _LigtmapType : int
    {
        Regular,
        Emergency,
        Ambient,
        Morning,
        Day,
        Evening,
        Night
    }

    public float BakedResolution = 8f;
    public bool BakeDirectional = true;

    public void LoadLM (string name)
    {  
        Debug.Log (name == Lightmaps [0].LightmapType.ToString());
		// Matches by the type's enum name; a name with no match gives index -1, which LoadLM(int)
		// ignores.
		LoadLM (Lightmaps.FindIndex(query => query.LightmapType.ToString ()==name));
	}

	public void LoadLM (int index)
	{
        // A preset without an intensity lightmap is skipped whole: objects, probes, textures and
        // skybox stay as they were.
        if (index == -1 || Lightmaps[index].IntensityLightmap == null)
            return;

        SetActive (LightRoot.transform, Lightmaps [index].LightmapType);
				
		LoadProbes (index);
		LoadTextures (index);
		SetSkybox (index);
	}

	public void LoadProbes (int index)
	{
		// The probe resource name is the scene name followed by the type name, e.g. scene Level1
		// with Night gives Level1Night.
		var data = BinarySerializer.DeserializeResources (gameObject.scene.name + Lightmaps [index].LightmapType.ToString (), true) as BinaryLightProbes;

		LightmapSettings.lightProbes.bakedProbes = Serializer.DeSerializeSH (data.ProbesValues) ;
	}

	void LoadTextures (int index)
	{
		if(Lightmaps.Count<index)
			return;
		
		// The whole lightmaps array is replaced by this single entry, far holding the intensity
		// map and near the direction map.
		LightmapData[] lightmapData = new LightmapData[1];
		lightmapData[0] = new LightmapData();
		lightmapData[0].lightmapFar = Lightmaps[index].IntensityLightmap;
		lightmapData[0].lightmapNear = Lightmaps[index].DirectionLightmap;
		LightmapSettings.lightmaps = lightmapData;

    }

    public void SetSkybox (int index)
    {
        if (Lightmaps[index].Skybox != null)
            RenderSettings.skybox = Lightmaps[index].Skybox;
    }

    /// <summary>
    /// Walks the hierarchy depth-first. Only objects named exactly like a type value are switched,
    /// on when the name equals the chosen type; with children Day and Night and type Day, Day is
    /// shown and Night hidden. Other objects keep their state but are still searched.
    /// </summary>
    public void SetActive (Transform t, _LigtmapType type)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject child = t.GetChild (i).gameObject;

            var valid = false;
            foreach (_LigtmapType lms in System.Enum.GetValues(typeof (_LigtmapType)))
            {
                if(child.name == lms.ToString ()) valid = true;
            }
            if(valid) child.SetActive(child.name == type.ToString());

            if(t.GetChild (i).childCount>0)
                SetActive (t.GetChild (i), type);
        }
    }
}
