// Stand-in for the backend service that keeps the map view's scenes, scene nodes and scene images
// (in memory here): queries, adds, updates and deletes, each change answered with the changed
// entity or an error response (404 unknown id, 409 stale concurrency token) and published as the
// Added/Updated/Deleted fact with the request's Context.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Ixdalin.MessageBroker.Contracts.Facts.Maps;
using Ixdalin.MessageBroker.Contracts.Payloads;
using Ixdalin.MessageBroker.Contracts.RequestResponse;
using Ixdalin.MessageBroker.Contracts.RequestResponse.SceneImages;
using Ixdalin.MessageBroker.Contracts.RequestResponse.SceneNodes;
using Ixdalin.MessageBroker.Contracts.RequestResponse.Scenes;
using MassTransit;

namespace BackendStandIn
{
    public class MapConsumer :
        IConsumer<IScenesRequest>,
        IConsumer<IAddSceneRequest>,
        IConsumer<IUpdateSceneRequest>,
        IConsumer<IDeleteSceneRequest>,
        IConsumer<ISceneNodesRequest>,
        IConsumer<IAddSceneNodeRequest>,
        IConsumer<IUpdateSceneNodeRequest>,
        IConsumer<IDeleteSceneNodeRequest>,
        IConsumer<ISceneImagesRequest>,
        IConsumer<IAddSceneImageRequest>,
        IConsumer<IUpdateSceneImageRequest>
    {
        private readonly object _lock = new object();
        private readonly List<SceneInfo> _scenes = new List<SceneInfo>();
        private readonly List<SceneNodeInfo> _nodes = new List<SceneNodeInfo>();
        private readonly List<SceneImageInfo> _images = new List<SceneImageInfo>();
        private int _lastSceneId, _lastNodeId, _lastImageId;

        /// <param name="initialScenes">scenes to start with, such as a home scene; their nodes and image are taken too</param>
        public MapConsumer(IEnumerable<SceneInfo> initialScenes)
        {
            foreach (var scene in initialScenes ?? Enumerable.Empty<SceneInfo>())
            {
                var stored = CopyScene(scene, null, null);
                stored.Id = stored.Id > 0 ? stored.Id : _lastSceneId + 1;
                stored.ConcurrencyToken = NewToken();
                _scenes.Add(stored);
                _lastSceneId = Math.Max(_lastSceneId, stored.Id);
                foreach (var node in scene.SceneNodes ?? new List<SceneNodeInfo>())
                {
                    var n = Copy(node);
                    n.Id = ++_lastNodeId;
                    n.SceneId = stored.Id;
                    n.ConcurrencyToken = NewToken();
                    _nodes.Add(n);
                }

                if (scene.SceneImage != null)
                {
                    var i = Copy(scene.SceneImage);
                    i.Id = ++_lastImageId;
                    i.SceneId = stored.Id;
                    i.ConcurrencyToken = NewToken();
                    _images.Add(i);
                }
            }
        }

        // ---- scenes ----

        public Task Consume(ConsumeContext<IScenesRequest> context)
        {
            var r = context.Message;
            List<SceneInfo> result;
            lock (_lock)
            {
                var matched = _scenes.Where(s =>
                    (r.Id == null || s.Id == r.Id) && Query.Contains(r.Name, s.Name)
                    && (r.IsHome == null || s.IsHome == r.IsHome)).ToList();
                if (r.IncludesScenes == true)
                {
                    // Adds the sub-scenes of the matched scenes, at every depth.
                    for (var i = 0; i < matched.Count; i++)
                    {
                        matched.AddRange(_scenes.Where(s => s.ParentSceneId == matched[i].Id && !matched.Contains(s)));
                    }
                }

                result = matched.Select(s => CopyScene(s,
                    r.IncludesSceneNodes == true ? _nodes.Where(n => n.SceneId == s.Id).ToList() : null,
                    r.IncludesSceneImages == true ? _images.FirstOrDefault(i => i.SceneId == s.Id) : null)).ToList();
            }

            return context.RespondAsync<IScenesResponse>(new { Scenes = result });
        }

        public async Task Consume(ConsumeContext<IAddSceneRequest> context)
        {
            var r = context.Message;
            SceneInfo added;
            List<SceneInfo> demoted;
            lock (_lock)
            {
                if (r.ParentSceneId != null && _scenes.All(s => s.Id != r.ParentSceneId))
                {
                    added = null;
                    demoted = null;
                }
                else
                {
                    added = new SceneInfo
                    {
                        Id = ++_lastSceneId,
                        Name = r.Name,
                        Description = r.Description,
                        ParentSceneId = r.ParentSceneId,
                        DivisionId = r.DivisionId,
                        IsHome = r.IsHome,
                        ConcurrencyToken = NewToken(),
                    };
                    _scenes.Add(added);
                    demoted = DemoteOtherHomes(added);
                    added = CopyScene(added, null, null);
                }
            }

            if (added == null)
            {
                await RespondErrorAsync(context, 404, $"Unknown parent scene {r.ParentSceneId}");
                return;
            }

            await context.RespondAsync<ISceneModifiedResponse>(new { Entity = added });
            await context.Publish<ISceneAddedFact>(new { Entity = added, r.Context });
            await PublishDemotedAsync(context, demoted, r.Context);
        }

        public async Task Consume(ConsumeContext<IUpdateSceneRequest> context)
        {
            var r = context.Message;
            SceneInfo updated = null;
            List<SceneInfo> demoted = null;
            int errorCode = 0;
            string error = null;
            lock (_lock)
            {
                var scene = _scenes.FirstOrDefault(s => s.Id == r.Id);
                if (scene == null)
                {
                    (errorCode, error) = (404, $"Unknown scene {r.Id}");
                }
                else if (!SameToken(scene.ConcurrencyToken, r.ConcurrencyToken))
                {
                    (errorCode, error) = (409, $"Scene {r.Id} was changed by someone else: stale concurrency token");
                }
                else if (r.ParentSceneId != null && (r.ParentSceneId == r.Id || _scenes.All(s => s.Id != r.ParentSceneId)))
                {
                    (errorCode, error) = (404, $"Unknown parent scene {r.ParentSceneId}");
                }
                else
                {
                    scene.Name = r.Name;
                    scene.Description = r.Description;
                    scene.IsHome = r.IsHome;
                    scene.ParentSceneId = r.ParentSceneId;
                    scene.DivisionId = r.DivisionId;
                    scene.ConcurrencyToken = NewToken();
                    demoted = DemoteOtherHomes(scene);
                    updated = CopyScene(scene, null, null);
                }
            }

            if (updated == null)
            {
                await RespondErrorAsync(context, errorCode, error);
                return;
            }

            await context.RespondAsync<ISceneModifiedResponse>(new { Entity = updated });
            await context.Publish<ISceneUpdatedFact>(new { Entity = updated, r.Context });
            await PublishDemotedAsync(context, demoted, r.Context);
        }

        public async Task Consume(ConsumeContext<IDeleteSceneRequest> context)
        {
            // Deleting a scene deletes its nodes and image with it; a scene with sub-scenes stays.
            var r = context.Message;
            SceneInfo deleted = null;
            int errorCode = 0;
            string error = null;
            lock (_lock)
            {
                var scene = _scenes.FirstOrDefault(s => s.Id == r.Id);
                if (scene == null)
                {
                    (errorCode, error) = (404, $"Unknown scene {r.Id}");
                }
                else if (!SameToken(scene.ConcurrencyToken, r.ConcurrencyToken))
                {
                    (errorCode, error) = (409, $"Scene {r.Id} was changed by someone else: stale concurrency token");
                }
                else if (_scenes.Any(s => s.ParentSceneId == r.Id))
                {
                    (errorCode, error) = (409, $"Scene {r.Id} has sub-scenes: delete them first");
                }
                else
                {
                    _scenes.Remove(scene);
                    _nodes.RemoveAll(n => n.SceneId == scene.Id);
                    _images.RemoveAll(i => i.SceneId == scene.Id);
                    deleted = CopyScene(scene, null, null);
                }
            }

            if (deleted == null)
            {
                await RespondErrorAsync(context, errorCode, error);
                return;
            }

            await context.RespondAsync<ISceneModifiedResponse>(new { Entity = deleted });
            await context.Publish<ISceneDeletedFact>(new { Entity = deleted, r.Context });
        }

        // ---- scene nodes ----

        public Task Consume(ConsumeContext<ISceneNodesRequest> context)
        {
            var r = context.Message;
            List<SceneNodeInfo> result;
            lock (_lock)
            {
                result = _nodes.Where(n => (r.Id == null || n.Id == r.Id) && (r.SceneId == null || n.SceneId == r.SceneId))
                    .Select(Copy).ToList();
            }

            return context.RespondAsync<ISceneNodesResponse>(new { SceneNodes = result });
        }

        public async Task Consume(ConsumeContext<IAddSceneNodeRequest> context)
        {
            var r = context.Message;
            SceneNodeInfo added = null;
            lock (_lock)
            {
                if (_scenes.Any(s => s.Id == r.SceneId))
                {
                    var node = new SceneNodeInfo
                    {
                        Id = ++_lastNodeId,
                        SceneId = r.SceneId,
                        ModuleNodeId = r.ModuleNodeId,
                        ModuleId = r.ModuleId,
                        Name = r.Name,
                        Description = r.Description,
                        JsonProperties = r.JsonProperties,
                        ConcurrencyToken = NewToken(),
                    };
                    _nodes.Add(node);
                    added = Copy(node);
                }
            }

            if (added == null)
            {
                await RespondErrorAsync(context, 404, $"Unknown scene {r.SceneId}");
                return;
            }

            await context.RespondAsync<ISceneNodeModifiedResponse>(new { Entity = added });
            await context.Publish<ISceneNodeAddedFact>(new { Entity = added, r.Context });
        }

        public async Task Consume(ConsumeContext<IUpdateSceneNodeRequest> context)
        {
            var r = context.Message;
            SceneNodeInfo updated = null;
            int errorCode = 0;
            string error = null;
            lock (_lock)
            {
                var node = _nodes.FirstOrDefault(n => n.Id == r.Id);
                if (node == null)
                {
                    (errorCode, error) = (404, $"Unknown scene node {r.Id}");
                }
                else if (!SameToken(node.ConcurrencyToken, r.ConcurrencyToken))
                {
                    (errorCode, error) = (409, $"Scene node {r.Id} was changed by someone else: stale concurrency token");
                }
                else if (_scenes.All(s => s.Id != r.SceneId))
                {
                    (errorCode, error) = (404, $"Unknown scene {r.SceneId}");
                }
                else
                {
                    node.SceneId = r.SceneId;
                    node.ModuleNodeId = r.ModuleNodeId;
                    node.ModuleId = r.ModuleId;
                    node.Name = r.Name;
                    node.Description = r.Description;
                    node.JsonProperties = r.JsonProperties;
                    node.ConcurrencyToken = NewToken();
                    updated = Copy(node);
                }
            }

            if (updated == null)
            {
                await RespondErrorAsync(context, errorCode, error);
                return;
            }

            await context.RespondAsync<ISceneNodeModifiedResponse>(new { Entity = updated });
            await context.Publish<ISceneNodeUpdatedFact>(new { Entity = updated, r.Context });
        }

        public async Task Consume(ConsumeContext<IDeleteSceneNodeRequest> context)
        {
            var r = context.Message;
            SceneNodeInfo deleted = null;
            int errorCode = 0;
            string error = null;
            lock (_lock)
            {
                var node = _nodes.FirstOrDefault(n => n.Id == r.Id);
                if (node == null)
                {
                    (errorCode, error) = (404, $"Unknown scene node {r.Id}");
                }
                else if (!SameToken(node.ConcurrencyToken, r.ConcurrencyToken))
                {
                    (errorCode, error) = (409, $"Scene node {r.Id} was changed by someone else: stale concurrency token");
                }
                else
                {
                    _nodes.Remove(node);
                    deleted = Copy(node);
                }
            }

            if (deleted == null)
            {
                await RespondErrorAsync(context, errorCode, error);
                return;
            }

            await context.RespondAsync<ISceneNodeModifiedResponse>(new { Entity = deleted });
            await context.Publish<ISceneNodeDeletedFact>(new { Entity = deleted, r.Context });
        }

        // ---- scene images (one per scene, found by its scene id) ----

        public Task Consume(ConsumeContext<ISceneImagesRequest> context)
        {
            var r = context.Message;
            List<SceneImageInfo> result;
            lock (_lock)
            {
                result = _images.Where(i => r.SceneId == null || i.SceneId == r.SceneId).Select(Copy).ToList();
            }

            return context.RespondAsync<ISceneImagesResponse>(new { SceneImages = result });
        }

        public async Task Consume(ConsumeContext<IAddSceneImageRequest> context)
        {
            var r = context.Message;
            SceneImageInfo added = null;
            int errorCode = 0;
            string error = null;
            lock (_lock)
            {
                if (_scenes.All(s => s.Id != r.SceneId))
                {
                    (errorCode, error) = (404, $"Unknown scene {r.SceneId}");
                }
                else if (_images.Any(i => i.SceneId == r.SceneId))
                {
                    (errorCode, error) = (409, $"Scene {r.SceneId} has an image already: update it");
                }
                else
                {
                    var image = new SceneImageInfo
                    {
                        Id = ++_lastImageId,
                        SceneId = r.SceneId,
                        ContentType = r.ContentType,
                        Image = r.Image,
                        FileName = r.FileName,
                        ConcurrencyToken = NewToken(),
                    };
                    _images.Add(image);
                    added = Copy(image);
                }
            }

            if (added == null)
            {
                await RespondErrorAsync(context, errorCode, error);
                return;
            }

            await context.RespondAsync<ISceneImageModifiedResponse>(new { Entity = added });
            await context.Publish<ISceneImageAddedFact>(new { Entity = added, r.Context });
        }

        public async Task Consume(ConsumeContext<IUpdateSceneImageRequest> context)
        {
            var r = context.Message;
            SceneImageInfo updated = null;
            int errorCode = 0;
            string error = null;
            lock (_lock)
            {
                var image = _images.FirstOrDefault(i => i.SceneId == r.SceneId);
                if (image == null)
                {
                    (errorCode, error) = (404, $"Scene {r.SceneId} has no image");
                }
                else if (!SameToken(image.ConcurrencyToken, r.ConcurrencyToken))
                {
                    (errorCode, error) = (409, $"The image of scene {r.SceneId} was changed by someone else: stale concurrency token");
                }
                else
                {
                    image.ContentType = r.ContentType;
                    image.Image = r.Image;
                    image.FileName = r.FileName;
                    image.ConcurrencyToken = NewToken();
                    updated = Copy(image);
                }
            }

            if (updated == null)
            {
                await RespondErrorAsync(context, errorCode, error);
                return;
            }

            await context.RespondAsync<ISceneImageModifiedResponse>(new { Entity = updated });
            await context.Publish<ISceneImageUpdatedFact>(new { Entity = updated, r.Context });
        }

        // ---- helpers ----

        /// <summary>A home scene is the only one of its division: the others lose the mark (call under the lock).</summary>
        private List<SceneInfo> DemoteOtherHomes(SceneInfo home)
        {
            var demoted = new List<SceneInfo>();
            if (!home.IsHome)
            {
                return demoted;
            }

            foreach (var other in _scenes.Where(s => s != home && s.IsHome && s.DivisionId == home.DivisionId))
            {
                other.IsHome = false;
                other.ConcurrencyToken = NewToken();
                demoted.Add(CopyScene(other, null, null));
            }

            return demoted;
        }

        private static async Task PublishDemotedAsync(ConsumeContext context, List<SceneInfo> demoted, IDictionary<string, string> requestContext)
        {
            foreach (var scene in demoted ?? new List<SceneInfo>())
            {
                await context.Publish<ISceneUpdatedFact>(new { Entity = scene, Context = requestContext });
            }
        }

        private static Task RespondErrorAsync(ConsumeContext context, int code, string message) =>
            context.RespondAsync<IErrorResponse>(new { ErrorCode = (int?)code, ErrorMessage = message });

        private static bool SameToken(byte[] stored, byte[] given) =>
            given != null && stored != null && stored.AsSpan().SequenceEqual(given);

        private static byte[] NewToken() => RandomNumberGenerator.GetBytes(8);

        private static SceneInfo CopyScene(SceneInfo s, List<SceneNodeInfo> nodes, SceneImageInfo image) => new SceneInfo
        {
            Id = s.Id,
            ParentSceneId = s.ParentSceneId,
            Name = s.Name,
            Description = s.Description,
            DivisionId = s.DivisionId,
            IsHome = s.IsHome,
            HasInvisibleChilds = false,
            ConcurrencyToken = s.ConcurrencyToken,
            SceneNodes = nodes?.Select(Copy).ToList(),
            SceneImage = image == null ? null : Copy(image),
        };

        private static SceneNodeInfo Copy(SceneNodeInfo n) => new SceneNodeInfo
        {
            Id = n.Id,
            SceneId = n.SceneId,
            ModuleNodeId = n.ModuleNodeId,
            ModuleId = n.ModuleId,
            Name = n.Name,
            Description = n.Description,
            JsonProperties = n.JsonProperties,
            ConcurrencyToken = n.ConcurrencyToken,
        };

        private static SceneImageInfo Copy(SceneImageInfo i) => new SceneImageInfo
        {
            Id = i.Id,
            SceneId = i.SceneId,
            ContentType = i.ContentType,
            Image = i.Image,
            FileName = i.FileName,
            ConcurrencyToken = i.ConcurrencyToken,
        };
    }
}
