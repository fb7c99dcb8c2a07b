/*
 * Creates a named GameObject under an optional parent and attaches an Arrow to it. The model is
 * assigned before any points are passed, because the first set call reads model.material. Points
 * are passed only when the list is non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ArrowBuilder
{
    public static Arrow create( string _name,
                                List<Vector3> transforms,
                                ArrowModel _model,
                                Transform _parent = null )
    {
        GameObject childObject = new GameObject( _name );
        childObject.transform.SetParent( _parent );

        Arrow arrow = childObject.AddComponent<Arrow>();
        arrow.model = _model;

        if( !ListUtil.isNullOrEmpty( transforms ) )
        {
            arrow.set( transforms );
        }

        return arrow;
    }
}
