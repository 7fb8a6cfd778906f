/*
 * Moves an object to a place picked at random from a list. A Platformer is stopped and teleported;
 * any other transform gets its position and rotation set directly. When the list is empty, a
 * generated child object created at start serves as the only place.
 */
using UnityEngine;

public class ObjectPlacer : MonoBehaviour {
    [Tooltip("If using for jumpers, preferably set positions for jumpTarget, so it is a place he can go latter.This is not mandatory and doesn't affect when we're talking about free targetable platforms")]
    public Transform[] places;
    Transform _freePlace;

    void Start() {
        // The child is generated only when places is empty and none exists yet.
        if( places.Length <= 0 && _freePlace == null ) {
            var go = new GameObject( "Generated Free Target" );

            _freePlace = go.transform;

            _freePlace.parent = transform;
        }
    }

    public void PlaceObject( Transform obj ) {
        Transform place = GetPlace();

        Platformer platformer = obj.GetComponent<Platformer>();

        if( platformer != null ) {
            platformer.StopMoving();
            platformer.Teleport( place.position, place.rotation );
        } else {
            obj.position = place.position;
            obj.rotation = place.rotation;
        }
    }

    public Transform GetPlace() {
        if( places.Length > 0 ) {
            // Random.Range with ints excludes the upper bound, so any index from 0 to Length − 1
            // can be picked.
            return places[Random.Range( 0, places.Length )];
        }

        return _freePlace;
    }
}
