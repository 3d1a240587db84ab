using System.Runtime.CompilerServices;

// ZendaNor drives the camera, IO board and laser classes, which are internal.
[assembly: InternalsVisibleTo("ZendaNor")]
[assembly: InternalsVisibleTo("Tests")]
