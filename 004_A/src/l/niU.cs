namespace l
{
	internal interface niU
	{
		[System.Runtime.CompilerServices.SpecialName]
		niO gy();
	}
}
