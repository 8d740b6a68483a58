using System.Collections.Generic;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// PadstackDefDataReadOnly Interface.
    /// </summary>
    public interface IPadstackDefDataReadOnly
    {
        /// <summary>
        /// Gets the material for the padstack definition from the SetivoDB.
        /// </summary>
        /// <returns>A string value with the material.</returns>
        string GetMaterial();
        /// <summary>
        /// Gets all layers for the padstack definition from the SetivoDB.
        /// </summary>
        /// <returns>A list of all layers names used in the padstack definition. Returns a null list if the method fails.</returns>
        IList<string> GetLayerNames();
        /// <summary>
        /// Gets all layer identifiers for the padstack definition from the SetivoDB.
        /// </summary>
        /// <returns>
        /// A list of all layer identifiers used in the padstack definition.
        /// Returns a null list if the method fails.
        /// </returns>
        IList<int> GetLayerIds();
        /// <summary>
        /// Access the pad geometry parameters by layer name from the SetivoDB.
        /// </summary>
        /// <param name="layerName">The layer name.</param>
        /// <param name="padType">The pad type.</param>
        /// <param name="geometryType">The pad geometry type.</param>
        /// <param name="parameters">The pad parameters list (e.g., Circle, Square, Rectangle, Oval, Bullet)).</param>
        /// <param name="offsetX">The X-offset for the pad parameters.</param>
        /// <param name="offsetY">The Y-offset for the pad parameters.</param>
        /// <param name="rotation">The rotation for the pad parameters.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetPadParameters(string layerName, PadType padType, out PadGeometryType geometryType, out IList<double> parameters, out double offsetX, out double offsetY, out double rotation);
        /// <summary>
        /// (New in 2021.1) Access the pad geometry parameters by layer name from the SetivoDB.
        /// </summary>
        /// <param name="layerName">The layer name.</param>
        /// <param name="padType">The pad type.</param>
        /// <param name="geometryType">The pad geometry type.</param>
        /// <param name="parameters">The pad parameters list (e.g., Circle, Square, Rectangle, Oval, Bullet)).</param>
        /// <param name="offsetX">The X-offset for the pad parameters.</param>
        /// <param name="offsetY">The Y-offset for the pad parameters.</param>
        /// <param name="rotation">The rotation for the pad parameters.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetPadParametersValue(string layerName, PadType padType, out PadGeometryType geometryType, out IList<Value> parameters, out Value offsetX, out Value offsetY, out Value rotation);
        /// <summary>
        /// Access the pad geometry parameters by layer identifier from the SetivoDB.
        /// </summary>
        /// <param name="layerId">The layer identifier.</param>
        /// <param name="padType">The pad type.</param>
        /// <param name="geometryType">The pad geometry type.</param>
        /// <param name="parameters">The pad parameters list (e.g., Circle, Square, Rectangle, Oval, Bullet)).</param>
        /// <param name="offsetX">The X-offset for the pad parameters.</param>
        /// <param name="offsetY">The Y-offset for the pad parameters.</param>
        /// <param name="rotation">The rotation for the pad parameters.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetPadParameters(int layerId, PadType padType, out PadGeometryType geometryType, out IList<double> parameters, out double offsetX, out double offsetY, out double rotation);
        /// <summary>
        /// (New in 2021.1) Access the pad geometry parameters by layer identifier from the SetivoDB.
        /// </summary>
        /// <param name="layerId">The layer identifier.</param>
        /// <param name="padType">The pad type.</param>
        /// <param name="geometryType">The pad geometry type.</param>
        /// <param name="parameters">The pad parameters list (e.g., Circle, Square, Rectangle, Oval, Bullet)).</param>
        /// <param name="offsetX">The X-offset for the pad parameters.</param>
        /// <param name="offsetY">The Y-offset for the pad parameters.</param>
        /// <param name="rotation">The rotation for the pad parameters.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetPadParametersValue(int layerId, PadType padType, out PadGeometryType geometryType, out IList<Value> parameters, out Value offsetX, out Value offsetY, out Value rotation);
        /// <summary>
        /// Access the polygonal pad geometry by layer name from the SetivoDB.
        /// </summary>
        /// <param name="layerName">The layer name.</param>
        /// <param name="padType">The pad type.</param>
        /// <param name="polygon">A polygonal data object.</param>
        /// <param name="offsetX">The X-offset for the pad polygon.</param>
        /// <param name="offsetY">The Y-offset for the pad polygon.</param>
        /// <param name="rotation">The rotation for the pad polygon.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetPolygonalPadParameters(string layerName, PadType padType, out PolygonData polygon, out double offsetX, out double offsetY, out double rotation);
        /// <summary>
        /// (New in 2021.1) Access the polygonal pad geometry by layer name from the SetivoDB.
        /// </summary>
        /// <param name="layerName">The layer name.</param>
        /// <param name="padType">The pad type.</param>
        /// <param name="polygon">A polygonal data object.</param>
        /// <param name="offsetX">The X-offset for the pad polygon.</param>
        /// <param name="offsetY">The Y-offset for the pad polygon.</param>
        /// <param name="rotation">The rotation for the pad polygon.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetPolygonalPadParametersValue(string layerName, PadType padType, out PolygonData polygon, out Value offsetX, out Value offsetY, out Value rotation);
        /// <summary>
        /// Access the polygonal pad geometry by layer identifier from the SetivoDB.
        /// </summary>
        /// <param name="layerId">The layer identifier.</param>
        /// <param name="padType">The pad type.</param>
        /// <param name="polygon">A polygonal data object.</param>
        /// <param name="offsetX">The X-offset for the pad polygon.</param>
        /// <param name="offsetY">The Y-offset for the pad polygon.</param>
        /// <param name="rotation">The rotation for the pad polygon.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetPolygonalPadParameters(int layerId, PadType padType, out PolygonData polygon, out double offsetX, out double offsetY, out double rotation);
        /// <summary>
        /// (New in 2021.1) Access the polygonal pad geometry by layer identifier from the SetivoDB.
        /// </summary>
        /// <param name="layerId">The layer identifier.</param>
        /// <param name="padType">The pad type.</param>
        /// <param name="polygon">A polygonal data object.</param>
        /// <param name="offsetX">The X-offset for the pad polygon.</param>
        /// <param name="offsetY">The Y-offset for the pad polygon.</param>
        /// <param name="rotation">The rotation for the pad polygon.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetPolygonalPadParametersValue(int layerId, PadType padType, out PolygonData polygon, out Value offsetX, out Value offsetY, out Value rotation);
        /// <summary>
        /// Access the hole parameters from the SetivoDB.
        /// </summary>
        /// <param name="geometryType">The hole geometry type.</param>
        /// <param name="parameters">
        /// The hole parameters list (e.g., Circle, Square, Rectangle, Oval, Bullet)).
        /// </param>
        /// <param name="offsetX">The X-offset for the pad parameters.</param>
        /// <param name="offsetY">The Y-offset for the pad parameters.</param>
        /// <param name="rotation">The rotation for the pad parameters.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetHoleParameters(out PadGeometryType geometryType, out IList<double> parameters, out double offsetX, out double offsetY, out double rotation);
        /// <summary>
        /// (New in 2021.1) Access the hole parameters from the SetivoDB.
        /// </summary>
        /// <param name="geometryType">The hole geometry type.</param>
        /// <param name="parameters">The hole parameters list (e.g., Circle, Square, Rectangle, Oval, Bullet)).</param>
        /// <param name="offsetX">The X-offset for the pad parameters.</param>
        /// <param name="offsetY">The Y-offset for the pad parameters.</param>
        /// <param name="rotation">The rotation for the pad parameters.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetHoleParametersValue(out PadGeometryType geometryType, out IList<Value> parameters, out Value offsetX, out Value offsetY, out Value rotation);
        /// <summary>
        /// Access the polygonal hole geometry from the SetivoDB.
        /// </summary>
        /// <param name="polygon">A polygonal data object.</param>
        /// <param name="offsetX">The X-offset for the hole polygon.</param>
        /// <param name="offsetY">The Y-offset for the hole polygon.</param>
        /// <param name="rotation">The rotation for the hole polygon.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetPolygonalHoleParameters(out PolygonData polygon, out double offsetX, out double offsetY, out double rotation);
        /// <summary>
        /// (New in 2021.1) Access the polygonal hole geometry from the SetivoDB.
        /// </summary>
        /// <param name="polygon">A polygonal data object.</param>
        /// <param name="offsetX">The X-offset for the hole polygon.</param>
        /// <param name="offsetY">The Y-offset for the hole polygon.</param>
        /// <param name="rotation">The rotation for the hole polygon.</param>
        /// <returns>true if call succeeds, false otherwise.</returns>
        /// <exception cref="T:Melmedex.Prireza.CoreDotNet.CoreDotNetException">Thrown on non-recoverable error.</exception>
        bool GetPolygonalHoleParametersValue(out PolygonData polygon, out Value offsetX, out Value offsetY, out Value rotation);

        /// <summary>
        /// Determines whether the IPadstackDefDataReadOnly object is null.
        /// </summary>
        /// <returns>true if the IPadstackDefDataReadOnly object is null, false otherwise.</returns>
        bool IsNull();
        /// <summary>
        /// Gets the C++ interop native pointer for the IPadstackDefDataReadOnly object.
        /// </summary>
        nint EDBHandle { get; }
    }
}
