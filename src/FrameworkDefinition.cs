/*
 * Shared Unity helpers and constants: the enums label UI groups and path-following modes, and the
 * static class resets transforms, spawns prefabs at a fixed off-origin point, converts millisecond
 * timestamps, tests resource names for texture-like suffixes and re-resolves material shaders by
 * name. The grid pool and the singletons use its transform resets when they parent or create
 * objects.
 */
using System;
using UnityEngine;

namespace CommonFramework
{
    /// <summary>
    /// UI 그룹 : the value indexes BaseUIManager.m_uiGroupParents.
    /// </summary>
    public enum E_UI_GROUP
    {
        NORMAL = 0,
        POPUP,
        SYSTEM,
    }

    /// <summary>
    /// 경로 유형 : 1회, 순환, 왕복
    /// </summary>
    public enum E_PATH_FOLLOW_TYPE
    {
        ONCE,
        LOOP,
        PINGPONG,
    }

    public static class FrameworkDefinition
    {
        public      const   string  SCENE_MAIN_GAME_OBJECT_NAME     = "SceneMain";
        /// <summary>
        /// Instantiate below spawns every copy here. The field is a mutable static, so any code can
        /// change where new copies appear.
        /// </summary>
        public      static  Vector3 INSTANTIATE_POS                 = new Vector3( 1000, 1000, 1000 );
        public      const   string  RESOURCE_TEXTURE_TOKEN          = "_tex";
        public      const   string  RESOURCE_THUMBNAIL_TOKEN        = "_thumb";
        public      const   string  RESOURCE_BG_TOKEN               = "_bg";
        public      const   string  RESOURCE_ATLAS_TOKEN            = "_atlas";

        public  static  void    ResetTransform( Transform transform, Transform parent = null )
        {
            transform.SetParent( parent );
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale    = Vector3.one;
        }

        /// <summary>
        /// Does the same as ResetTransform, then zeroes the RectTransform size and anchored
        /// position. The object must carry a RectTransform, because the GetComponent result is used
        /// directly.
        /// </summary>
        public  static  void    ResetUITransform( Transform transform, Transform parent = null )
        {
            transform.SetParent( parent );
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale    = Vector3.one;
            transform.GetComponent<RectTransform>().sizeDelta       = Vector2.zero;
            transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        public  static  GameObject  Instantiate( GameObject prefab )
        {
            return UnityEngine.Object.Instantiate( prefab, INSTANTIATE_POS, Quaternion.identity );
        }

        /// <summary>
        /// Reads timeStamp as milliseconds since the Unix epoch and adds a fixed nine hours. For
        /// example, 3,600,000 gives 10:00 on the epoch day. The result's Kind is Unspecified.
        /// </summary>
        public static  DateTime     GetDateTime( long timeStamp )
        {
            DateTime dateTime = new DateTime( 1970, 1, 1 );
            dateTime = dateTime.AddMilliseconds( timeStamp );
            dateTime = dateTime.AddHours( 9 );
            return dateTime;
        }

        /// <summary>
        /// Does a case-sensitive substring test against the four suffix tokens anywhere in the
        /// name, so "hero_thumb_01" matches. A null name throws.
        /// </summary>
        public static bool  CheckTextureResourceName( string resourceName )
        {
            if( resourceName.Contains( RESOURCE_TEXTURE_TOKEN ) || resourceName.Contains( RESOURCE_THUMBNAIL_TOKEN ) || resourceName.Contains( RESOURCE_BG_TOKEN ) || resourceName.Contains( RESOURCE_ATLAS_TOKEN ) )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks every Renderer in obj and its children, inactive ones included, and reassigns each
        /// shared material's shader to what Shader.Find returns for the same name. The edits go to
        /// shared materials, so every renderer using them sees the change. A name Shader.Find can't
        /// resolve leaves that material unchanged.
        /// </summary>
        public static void RestoreShader( GameObject obj )
        {
            if( obj != null )
            {
                var renderers = obj.GetComponentsInChildren<Renderer>( true );
                if( renderers != null )
                {
                    for( int renIdx = 0; renIdx < renderers.Length; renIdx ++ )
                    {
                        var materials = renderers[renIdx].sharedMaterials;
                        if( materials != null )
                        {
                            for( int matIdx = 0; matIdx < materials.Length; matIdx ++ )
                            {
                                if( materials[matIdx] != null && materials[matIdx].shader != null )
                                {
                                    var shader = Shader.Find( materials[matIdx].shader.name );
                                    if( shader != null )
                                    {
                                        materials[matIdx].shader = shader;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
