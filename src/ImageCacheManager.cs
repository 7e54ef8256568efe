/*
 * Caches downloaded textures by URL in one persistent instance. OnImg fetches a URL only when it
 * is not cached yet; callers then test IsHasImage and read GetTexture, whose indexer throws for a
 * URL that is not cached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImageCacheManager : MonoBehaviour 
{
	private static ImageCacheManager _instance;
	
	private Dictionary<string, Texture2D> imgDic;
	
	public static ImageCacheManager GetInstance()
	{
		return _instance;
	}
	
	void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
			
			Init();
			
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(this);
			Destroy(gameObject);
		}
	}
	
	void Init()
	{
		imgDic = new Dictionary<string, Texture2D>();
	}
	
	public bool IsHasImage(string imgUrl)
	{
		return imgDic.ContainsKey( imgUrl );
	}
	
	public Texture2D GetTexture(string imgUrl)
	{
		return imgDic[imgUrl];
	}
	
	public IEnumerator OnImg( string imgUrl )
	{
		WWW imgLoader;
		
		if(IsHasImage( imgUrl ) == true)
		{
			yield return null;
		}
		else
		{
			imgLoader = new WWW( imgUrl );
			yield return imgLoader;	
			
			// Checked again because another OnImg for the same URL may have finished while this
			// one waited, and Dictionary.Add throws on a duplicate key.
			if(IsHasImage( imgUrl ) == false)
			{
				imgDic.Add( imgUrl, imgLoader.texture );
			}
		}
	}
}
