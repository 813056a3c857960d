/*
 * An empty UIPanel subclass that gives the logo screen its own panel type.
 */
using BaaBaaPlane.ResConfig;
using CalvaLor;
using UnityEngine;

namespace BaaBaaPlane.Stage
{
    public class LogoPanel : UIPanel
    {
        
    }
}
