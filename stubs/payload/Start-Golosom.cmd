rem Stand-in for Start-Golosom.cmd of the release.
