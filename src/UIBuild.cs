using System;


[Serializable]
public enum UIBuild
{
    Web,
    Standalone,
    iPhone,
    iPhone4,
    iPad,
    iPad3,
	And480,
	And800,
	And854,
	And1024
}
