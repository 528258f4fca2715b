// Placeholder: the EffectWriter stand-in is written in its own change.
static class Program { static int Main(string[] args) { return 0; } }
