Stand-in for hex.com of the release.
