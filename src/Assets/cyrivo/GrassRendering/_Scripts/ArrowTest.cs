/*
 * Demonstrates Arrow. On Start it builds one arrow, as a child of this object, from the positions
 * of the listed transforms. While the left mouse button is held, it rebuilds the arrow with the
 * cursor's hit point on the z = 0 plane appended, and set turns that point into the head. An
 * optional coroutine ramps the shader percentage from 0 to 1 and then destroys the arrow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArrowTest : MonoBehaviour
{
    public ArrowModel model = new ArrowModel();
    public List<Transform> transforms = new List<Transform>();

    public bool useAnimation = true;
    
    private Arrow arrow;

    void Start()
    {
        List<Vector3> l = createListPos();

        arrow = ArrowBuilder.create( "Arrow", l, model, gameObject.transform );

        if( useAnimation )
        {
            // With speed 0.1 the value rises by 0.1 per second, so the arrow is destroyed after
            // roughly ten seconds.
            StartCoroutine( process( 0.1f ) );
        }
    }


    private List<Vector3> createListPos()
    {
        List<Vector3> list = new List<Vector3>();

        for( int i = 0; i < transforms.Count; i++ )
        {
            list.Add( transforms[ i ].position );
        }

        return list;
    }
    
    private void Update()
    {
        if( !Input.GetMouseButton( 0 ) )
        {
            return;
        }

        Vector3 normal = Vector3.forward;
        Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
        Debug.DrawRay( ray.origin, ray.direction );

        Plane plane = new Plane( normal, Vector3.zero );

        if( arrow != null && plane.Raycast( ray, out float enter ) ) 
        {
            List<Vector3> l = createListPos();
            l.Add( ray.GetPoint( enter ) );

            arrow.set( l );
        }
    }

    
    private IEnumerator process( float speed )
    {
        if( arrow == null )
        {
            yield break;
        }

        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        float value = 0f;

        while( value < 1f )
        {
            arrow.perCent = value;
                
            yield return wait;

            value += Time.deltaTime * speed;
        }

        arrow.destroy();
        // Clearing the field stops Update from calling set on the destroyed arrow.
        arrow = null;
    }
}
