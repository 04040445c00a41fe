// Stand-in for the CAD host's .NET API: see README.
