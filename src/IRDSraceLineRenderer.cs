using UnityEngine;

//Marks the object that shows the racing line; IRDSPlaceCars hides it when the menu turns the racing line off
public class IRDSraceLineRenderer : MonoBehaviour
{
}
