// Stand-in for the Taptic haptics plug-in's impact strengths.
public enum TapticImpact {
    Light,
    Heavy
}
