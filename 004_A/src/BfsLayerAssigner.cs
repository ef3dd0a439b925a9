// BfsLayerAssigner is the name under which AsIsLayerer, GivenLayersLayerer and WeightedLayerer
// hand themselves to DelegatingLayerer, which builds the layers from the layer numbers they assign.
global using BfsLayerAssigner = DelegatingLayerer;
