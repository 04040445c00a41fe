// Stand-in for the CAD host's GIS module: see README.
