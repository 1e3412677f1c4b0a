using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

namespace Echo
{
	public class ResourceManager : MonoBehaviour
	{
		public class PlaySessionInvoiceEntry
		{
			string m_assetName;
			string m_bundleName;
			Type m_type;

			public PlaySessionInvoiceEntry( string assetname, string bundleName, Type assetType )
			{
				m_assetName = assetname;
				m_bundleName = bundleName;
				m_type = assetType;
			}

			public string AssetName 
			{
				get { return m_assetName; }
				set { m_assetName = value; }
			}

			public string BundleName
			{
				get { return m_bundleName; }
				set { m_bundleName = value; }
			}

			public Type AssetType
			{
				get { return m_type; }
				set { m_type = value; }
			}
		}
		
		public class AssetMapEntry
		{
			string m_assetName;
			Type m_type;
			
			public AssetMapEntry( string assetname, Type assetType )
			{
				m_assetName = assetname;
				m_type = assetType;
			}
			
			public string AssetName 
			{
				get { return m_assetName; }
				set { m_assetName = value; }
			}
			
			public Type AssetType
			{
				get { return m_type; }
				set { m_type = value; }
			}
		}
		
		/// <summary>
		/// PlaySessionInvoiceEntry does not override equality, so identical entries added twice are
		/// both kept.
		/// </summary>
		HashSet<PlaySessionInvoiceEntry>	m_playSessionInvoice = new HashSet<PlaySessionInvoiceEntry>();
		HashSet<string>						m_loadedBundles = new HashSet<string>();
		/// <summary>
		/// AssetMapEntry uses reference equality as a key, so a lookup needs the same instance that
		/// was stored.
		/// </summary>
		Dictionary<AssetMapEntry, UnityEngine.Object>	m_assetMap = new Dictionary<AssetMapEntry, UnityEngine.Object>();

		void Start ()
		{
			HashSet<string> a = new HashSet<string>();
			a.Add ("A");
			a.Add( "B" );
			a.Add( "C" );
			a.Add( "D" );
			
			HashSet<string> b = new HashSet<string>();
			b.Add ("C");
			b.Add( "D" );
			b.Add( "E" );
			b.Add( "F" );
			
			HashSet<string> C = new HashSet<string>( a );
			C.ExceptWith( b );
		}

		void Update () {}
		
		public void AddInvoiceEntry( string assetname, string bundleName, Type assetType )
		{
			m_playSessionInvoice.Add( new PlaySessionInvoiceEntry( assetname, bundleName, assetType ) );
		}
		
		public IEnumerator ApplyInvoice()
		{
			// Get rid of any repeats or undones
			HashSet<string> bundles = new HashSet<string>();
			foreach ( var entry in m_playSessionInvoice )
			{
				bundles.Add( entry.BundleName );
			}
			Debug.Log( "Trying to load " + bundles.Count + " Bundles" );
			String[] loadAssetNames = new String[0];
			// Duplicate bundle names across entries collapse into one here.
			String[] loadBundleNames = new String[bundles.Count];
			int i = 0;
			foreach( var entry in bundles )
			{
				loadBundleNames[i++] = entry;
			}
			// Every bundle the invoice names is loaded; with no invoice entries, none is.
			for ( int b = 0; b < loadBundleNames.Length; ++b )
			{
				AssetBundleLoadLevelOperation loadBundleOperation = AssetBundleManager.LoadLevelAsync ( loadBundleNames[b], "", false );
				yield return StartCoroutine( loadBundleOperation );
			}
			Dictionary<AssetMapEntry, UnityEngine.Object> tempAssetMap = new Dictionary<AssetMapEntry, UnityEngine.Object>();
			foreach( var item in m_playSessionInvoice)
			{
				if ( AssetBundleManager.AssetBundleIsLoaded( item.BundleName ) )
				{
					// if we find our asset already loaded, and the bundle associated with it then we exit 
					// the loop early, as we've already detected that the asset is being used somewhere
					// and therefore we no longer need to add to the loaded asset list
					bool assetNeedsLoading = true;
					// An asset already in the map, by name and type, is skipped.
					foreach( var asset in m_assetMap.Keys )
					{
						if ( asset.AssetName == item.AssetName && asset.AssetType == item.AssetType )
						{
							assetNeedsLoading = false;
							break;
						}
					}
					if ( assetNeedsLoading == true )
					{	
						AssetBundleLoadAssetOperation assetRequest = AssetBundleManager.LoadAssetAsync( item.BundleName, item.AssetName, item.AssetType );
						if ( assetRequest == null )
						{
							Debug.LogError( " Asset " + item.AssetName + " isn't being pulled out of the Bundle " + item.BundleName );
							continue;
						}
						yield return StartCoroutine( assetRequest );
						var theAsset = assetRequest.GetAsset( item.AssetType );
						
						// Add throws if the same key instance repeats; each entry creates a new
						// key, so that does not happen here.
						tempAssetMap.Add( new AssetMapEntry ( item.AssetName, item.AssetType ), theAsset );
					}
					
					// Records the bundle as loaded once its asset has been handled
					m_loadedBundles.Add( item.BundleName );
				}
			}
			
			// Don't remove/add until everything is loaded, so we don't pull out assets we still need
			
			// Merge the temporary asset map, this can happen before or after the old one is destroyed.  
			// Either things are added to the loaded asset bundle or they are removed.
			foreach( var item in tempAssetMap )
			{
				// Merged only after every load finishes, so assets still in use are never missing
				// from the map partway through.
				m_assetMap.Add( item.Key, item.Value );
			}
		}
	}
}
