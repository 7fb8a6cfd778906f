/*
 * Camera overriders can be activated and toggled through enabled.
 */
using UnityEngine;

public interface ICameraOverrider {

    void Activate ();

    bool enabled { get; set; }
   
}
