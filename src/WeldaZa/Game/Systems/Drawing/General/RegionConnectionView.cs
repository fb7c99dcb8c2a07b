/*
 * Labels a connection between regions with its natural type and base locomotion type, and wraps
 * parenting, moving, showing and destroying its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
public class RegionConnectionView: MonoBehaviour
{
    public RawImage image;
    public Text text;

    public void set(RegionConnection connection)
    {
        if (text != null)
        {
            // Both types set gives two lines, natural type first; one set gives one line; neither
            // gives an empty label.
            if(connection.naturalType != NaturalType.None && connection.BaseLocoType != LocomotionType.None)
                    text.text = string.Format("{0}\n{1}", connection.naturalType.ToString(), connection.BaseLocoType.ToString());
            else if(connection.naturalType != NaturalType.None)
                text.text = string.Format("{0}", connection.naturalType.ToString());
            else if(connection.BaseLocoType != LocomotionType.None)
                text.text = string.Format("{0}", connection.BaseLocoType.ToString());
            else
                text.text = string.Empty;
        }
    }

    public void setParent(Transform t)
    {
        // Passing true keeps the world position while reparenting.
        transform.SetParent(t, true);
    }
    public void setPos(Vector3 pos)
    {
        transform.position = pos;
    }
    public void show(bool enabled)
    {
        gameObject.SetActive(enabled);
    }
    public void destroy()
    {
        Destroy(gameObject);
    }
}
