using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;

using VelviNix;

namespace Jaldeza.Extra
{
    /// <summary>
    /// Утилита для выполнения общих операций, эксклюзивных для плагина Grasshopper
    /// </summary>
    public static class GrasshopperUtility
    {
        /// <summary>
        /// Добавить слой в активном документе
        /// </summary>
        /// <param name="layerFullPath">Полный путь до слоя</param>
        /// <returns>index of layer or -1</returns>
        public static int AddLayerByFullPath(string layerFullPath, RhinoDoc rhinodoc)
        {
            // Returns the index of the layer at a "::"-separated path, creating missing ancestors
            // first; null or empty input gives -1.
            if (string.IsNullOrEmpty(layerFullPath) || rhinodoc is null) return -1;

            // 1. Если слой существует, вернуть его индекс
            int existIndex = rhinodoc.Layers.FindByFullPath(layerFullPath, -1);
            if (existIndex >= 0) return existIndex;

            // 2. Создать новый слой
            Layer newLayer = new Layer();
            // Empty segments are dropped, so "A::::B" is treated as "A::B".
            string[] parts = layerFullPath.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
            newLayer.Name = parts.Last();

            // 3. Если это подслой - создать родительский слой
            if (parts.Length > 1)
            {
                // Recursion creates the parents from the root down; for "A::B::C" it resolves
                // "A::B", which in turn resolves "A".
                int parentIndex = AddLayerByFullPath(String.Join("::", parts.Take(parts.Length - 1)), rhinodoc);
                Layer parent = rhinodoc.Layers.FindIndex(parentIndex);
                // If the parent could not be created, the child is not added either.
                if (parent is null) return -1;
                newLayer.ParentLayerId = parent.Id;
            }

            // 4. Добавить новый слой и вернуть его индекс
            return rhinodoc.Layers.Add(newLayer);
        }

        /// <summary>
        /// Import block definitions from file
        /// </summary>
        /// <param name="filePath">file path to 3dm file</param>
        /// <param name="blockNames">Names of blocks</param>
        /// <returns>Indexes of block definion in model</returns>
        public static List<int> ImportBlocks(string filePath, HashSet<string> blockNames, out List<string> badBlocks)
        {
            // Returns the indices of definitions added to the active document; names not found in
            // the file are reported through badBlocks.
            List<int> result = new List<int>();
            badBlocks = new List<string>();

            if (string.IsNullOrEmpty(filePath)) return result;
            if (blockNames is null || !blockNames.Any()) return result;

            RhinoDoc existingdoc = RhinoDoc.ActiveDoc;
            string newLayerName = Path.GetFileNameWithoutExtension(filePath);

            using (RhinoDoc sourceDoc = RhinoDoc.CreateHeadless(null))
            {
                // Unlike the early returns above, a missing or unreadable file returns null, not
                // an empty list.
                if (!File.Exists(filePath)) return null;
                if (!sourceDoc.Import(filePath)) return null;

                // Найдем блоки
                List<InstanceDefinition> newBlocks = new List<InstanceDefinition>();
                foreach (string blockName in blockNames)
                {
                    InstanceDefinition newBlock = sourceDoc.InstanceDefinitions.Find(blockName);

                    if (newBlock is null) badBlocks.Add(blockName);
                    else newBlocks.Add(newBlock);
                }

                foreach (InstanceDefinition newBlock in newBlocks)
                {
                    // Geometry and attributes come from the same object list, so item i of each
                    // describes the same object.
                    IEnumerable<GeometryBase> geometry = newBlock.GetObjects().Select(o => o.Geometry);
                    IEnumerable<ObjectAttributes> attributes = newBlock.GetObjects().Select(o => o.Attributes).ToList();

                    // Если слоя/материала нет - создаем их активном документе 
                    foreach (ObjectAttributes a in attributes)
                    {
                        int sourceLayerIndex = a.LayerIndex;
                        Layer sourceLayer = sourceDoc.Layers[sourceLayerIndex];

                        // Imported layers are nested under a root layer named after the source
                        // file; for "walls.3dm" a layer "A::B" becomes "walls::A::B".
                        string fullpath = newLayerName + "::" + sourceLayer.FullPath;
                        int dexistIndex = existingdoc.Layers.FindByFullPath(fullpath, -1);
                        if (dexistIndex == -1)
                        {
                            int dlayerIndex = AddLayerByFullPath(fullpath, existingdoc);
                            // A material is copied only when the layer is new; an existing layer
                            // keeps its current material.
                            int materialIndex = AddLayerMaterial(sourceLayer, sourceDoc, existingdoc);

                            a.LayerIndex = dlayerIndex;
                            existingdoc.Layers[dlayerIndex].RenderMaterialIndex = materialIndex;
                        }
                        else a.LayerIndex = dexistIndex;
                    }
                    // The definition is added at the world origin under its source name; negative
                    // indices are not included in the result.
                    int newIndex = existingdoc.InstanceDefinitions.Add(newBlock.Name, newBlock.Description, newBlock.Url, newBlock.UrlDescription, Point3d.Origin, geometry, attributes);
                    if (newIndex >= 0) result.Add(newIndex);
                }
            }

            return result;
        }
        /// <summary>
        /// Import block definitions from file or current document
        /// </summary>
        /// <param name="filePath">Found block from file or current document, but not from both</param>
        /// <param name="blockName">Name of block. Wildcards accepted</param>
        /// <param name="all">if true import all blocks or return first of founded</param>
        /// <returns>Indexes of block definion in model</returns>
        internal static List<int> ImportBlocks(List<string> filePaths, string blockName, bool all = false)
        {
            List<int> result = new List<int>();
            if (string.IsNullOrEmpty(blockName)) return result;
            // Wildcards in blockName are turned into a regex pattern that is matched against every
            // definition name.
            string blockNamePattern = Util.WildcardToRegex(blockName);
            RhinoDoc existingdoc = RhinoDoc.ActiveDoc;

            // Структура сложная - мне понадобятся названия блоков после закрытия 
            List<string> names = existingdoc.InstanceDefinitions.Select(d => d.Name).ToList();
            List<string> defNames = names.Where(n => !(n is null)).Where(n => Regex.IsMatch(n, blockNamePattern)).ToList();
            foreach (string defName in defNames)
            {
                InstanceDefinition instanceDefinition = existingdoc.InstanceDefinitions.Find(defName);
                result.Add(instanceDefinition.Index);
                if (!all) return result;
            }
            if (filePaths != null && filePaths.Any())
            {
                foreach (string filePath in filePaths)
                {
                    using (RhinoDoc doc = RhinoDoc.CreateHeadless(null))
                    {
                        if (!File.Exists(filePath)) continue;
                        if (!doc.Import(filePath)) continue;

                        names = doc.InstanceDefinitions.Select(d => d.Name).ToList();

                        // Names already found in the active document are skipped, so the same
                        // definition is not added twice.
                        foreach (string defName in names.Where(n => Regex.IsMatch(n, blockNamePattern)).Where(n => !defNames.Contains(n)).ToList())
                        {
                            InstanceDefinition instanceDefinition = doc.InstanceDefinitions.Find(defName);
                            if (instanceDefinition.IsDeleted) continue;

                            IEnumerable<GeometryBase> geometry = instanceDefinition.GetObjects().Select(o => o.Geometry);
                            IEnumerable<ObjectAttributes> attributes = instanceDefinition.GetObjects().Select(o => o.Attributes).ToList();

                            foreach (ObjectAttributes a in attributes)
                            {
                                int sourceLayerIndex = a.LayerIndex;
                                Layer sourceLayer = doc.Layers[sourceLayerIndex];
                                string sourceLayerName = sourceLayer.FullPath;
                                // Unlike the other overload, source layers keep their own full
                                // path and are not nested under a file-named layer.
                                int dlayerIndex = existingdoc.Layers.FindByFullPath(sourceLayerName, -1);
                                if (dlayerIndex == -1)
                                {
                                    int materialIndex = AddLayerMaterial(sourceLayer, doc, existingdoc);
                                    // The source parent id is not in the active document: the layer is
                                    // added under its parent's path there, made if missing, and the
                                    // source layer keeps its own parent.
                                    Guid sourceParentId = sourceLayer.ParentLayerId;
                                    int parentIndex = sourceLayerName.Contains("::") ? AddLayerByFullPath(sourceLayerName.Substring(0, sourceLayerName.LastIndexOf("::")), existingdoc) : -1;
                                    sourceLayer.ParentLayerId = parentIndex == -1 ? Guid.Empty : existingdoc.Layers[parentIndex].Id;
                                    int indx = existingdoc.Layers.Add(sourceLayer);
                                    sourceLayer.ParentLayerId = sourceParentId;
                                    a.LayerIndex = indx;
                                    existingdoc.Layers[indx].RenderMaterialIndex = materialIndex;
                                }
                                else a.LayerIndex = dlayerIndex;
                            }

                            int newIndex = existingdoc.InstanceDefinitions.Add(instanceDefinition.Name, instanceDefinition.Description, instanceDefinition.Url, instanceDefinition.UrlDescription, Point3d.Origin, geometry, attributes);
                            if (newIndex >= 0)
                            {
                                result.Add(newIndex);
                                // When all is false, the search stops at the first definition that
                                // was added.
                                if (!all) return result;
                            }
                        }
                    }
                }
            }
            return result;
        }
        private static int AddLayerMaterial(Layer outerLayer, RhinoDoc libraryDoc, RhinoDoc rhinodoc)
        {
            // The layer's render material is used if it has one; otherwise the material at the
            // layer's material index in the source document is used. A layer on the default
            // material (index -1) has neither.
            RenderMaterial rm = outerLayer.RenderMaterial;
            int sourceRenderIndex = outerLayer.RenderMaterialIndex;
            if (rm == null && sourceRenderIndex != -1) rm = libraryDoc.Materials[sourceRenderIndex].RenderMaterial;

            // A material with the same name in the target document is reused; a copy is added only
            // when none exists and the source index is valid.
            int materialIndex = rm == null ? -1 : rhinodoc.Materials.Find(rm.Name, true);
            if (materialIndex == -1 && sourceRenderIndex != -1)
            {
                Material sourceMaterial = libraryDoc.Materials[sourceRenderIndex];
                materialIndex = rhinodoc.Materials.Add(sourceMaterial);
            }

            return materialIndex;
        }

        /// <summary>
        /// Import first block definitions from file or current document, if exist
        /// </summary>
        /// <param name="filePath">Found block from file or current document, but not from both</param>
        /// <param name="blockName">Name of block. Wildcards accepted</param>
        /// <returns>Indexes of block definion in model or -1 if not found</returns>
        public static int ImportBlock(List<string> filePaths, string blockName)
        {
            // Returns the index of the first matching definition, from the active document or from
            // the files, or -1 if none is found.
            List<int> result = ImportBlocks(filePaths, blockName, false);
            if (result.Any()) return result[0];
            else return -1;
        }
    }
}
