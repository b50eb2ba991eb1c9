using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AmplifierDSP_Init4.Tests")]
