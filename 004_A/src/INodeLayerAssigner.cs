// INodeLayerAssigner is the name under which AsIsLayerer, GivenLayersLayerer and WeightedLayerer
// implement ILayerAssigner2; BfsLayerAssigner the name under which they hand themselves to
// DelegatingLayerer, which builds the layers from the layer numbers they assign.
global using INodeLayerAssigner = zaldaNia.Layout.Hierarchic.ILayerAssigner2;
global using BfsLayerAssigner = DelegatingLayerer;
