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
            List<SceneInfo> demoted = null;
            await ChangeAsync<SceneInfo, ISceneModifiedResponse, ISceneAddedFact>(context, r.Context, () =>
            {
                if (r.ParentSceneId != null && _scenes.All(s => s.Id != r.ParentSceneId))
                {
                    return (null, 404, $"Unknown parent scene {r.ParentSceneId}");
                }

                var scene = new SceneInfo
                {
                    Id = ++_lastSceneId,
                    Name = r.Name,
                    Description = r.Description,
                    ParentSceneId = r.ParentSceneId,
                    DivisionId = r.DivisionId,
                    IsHome = r.IsHome,
                    ConcurrencyToken = NewToken(),
                };
                _scenes.Add(scene);
                demoted = DemoteOtherHomes(scene);
                return (CopyScene(scene, null, null), 0, null);
            });
            await PublishDemotedAsync(context, demoted, r.Context);
        }

        public async Task Consume(ConsumeContext<IUpdateSceneRequest> context)
        {
            var r = context.Message;
            List<SceneInfo> demoted = null;
            await ChangeAsync<SceneInfo, ISceneModifiedResponse, ISceneUpdatedFact>(context, r.Context, () =>
            {
                var scene = _scenes.FirstOrDefault(s => s.Id == r.Id);
                if (scene == null)
                {
                    return (null, 404, $"Unknown scene {r.Id}");
                }

                if (!SameToken(scene.ConcurrencyToken, r.ConcurrencyToken))
                {
                    return (null, 409, $"Scene {r.Id} was changed by someone else: stale concurrency token");
                }

                if (r.ParentSceneId != null && (r.ParentSceneId == r.Id || _scenes.All(s => s.Id != r.ParentSceneId)))
                {
                    return (null, 404, $"Unknown parent scene {r.ParentSceneId}");
                }

                scene.Name = r.Name;
                scene.Description = r.Description;
                scene.IsHome = r.IsHome;
                scene.ParentSceneId = r.ParentSceneId;
                scene.DivisionId = r.DivisionId;
                scene.ConcurrencyToken = NewToken();
                demoted = DemoteOtherHomes(scene);
                return (CopyScene(scene, null, null), 0, null);
            });
            await PublishDemotedAsync(context, demoted, r.Context);
        }

        public Task Consume(ConsumeContext<IDeleteSceneRequest> context)
        {
            // Deleting a scene deletes its nodes and image with it; a scene with sub-scenes stays.
            var r = context.Message;
            return ChangeAsync<SceneInfo, ISceneModifiedResponse, ISceneDeletedFact>(context, r.Context, () =>
            {
                var scene = _scenes.FirstOrDefault(s => s.Id == r.Id);
                if (scene == null)
                {
                    return (null, 404, $"Unknown scene {r.Id}");
                }

                if (!SameToken(scene.ConcurrencyToken, r.ConcurrencyToken))
                {
                    return (null, 409, $"Scene {r.Id} was changed by someone else: stale concurrency token");
                }

                if (_scenes.Any(s => s.ParentSceneId == r.Id))
                {
                    return (null, 409, $"Scene {r.Id} has sub-scenes: delete them first");
                }

                _scenes.Remove(scene);
                _nodes.RemoveAll(n => n.SceneId == scene.Id);
                _images.RemoveAll(i => i.SceneId == scene.Id);
                return (CopyScene(scene, null, null), 0, null);
            });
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

        public Task Consume(ConsumeContext<IAddSceneNodeRequest> context)
        {
            var r = context.Message;
            return ChangeAsync<SceneNodeInfo, ISceneNodeModifiedResponse, ISceneNodeAddedFact>(context, r.Context, () =>
            {
                if (_scenes.All(s => s.Id != r.SceneId))
                {
                    return (null, 404, $"Unknown scene {r.SceneId}");
                }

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
                return (Copy(node), 0, null);
            });
        }

        public Task Consume(ConsumeContext<IUpdateSceneNodeRequest> context)
        {
            var r = context.Message;
            return ChangeAsync<SceneNodeInfo, ISceneNodeModifiedResponse, ISceneNodeUpdatedFact>(context, r.Context, () =>
            {
                var node = _nodes.FirstOrDefault(n => n.Id == r.Id);
                if (node == null)
                {
                    return (null, 404, $"Unknown scene node {r.Id}");
                }

                if (!SameToken(node.ConcurrencyToken, r.ConcurrencyToken))
                {
                    return (null, 409, $"Scene node {r.Id} was changed by someone else: stale concurrency token");
                }

                if (_scenes.All(s => s.Id != r.SceneId))
                {
                    return (null, 404, $"Unknown scene {r.SceneId}");
                }

                node.SceneId = r.SceneId;
                node.ModuleNodeId = r.ModuleNodeId;
                node.ModuleId = r.ModuleId;
                node.Name = r.Name;
                node.Description = r.Description;
                node.JsonProperties = r.JsonProperties;
                node.ConcurrencyToken = NewToken();
                return (Copy(node), 0, null);
            });
        }

        public Task Consume(ConsumeContext<IDeleteSceneNodeRequest> context)
        {
            var r = context.Message;
            return ChangeAsync<SceneNodeInfo, ISceneNodeModifiedResponse, ISceneNodeDeletedFact>(context, r.Context, () =>
            {
                var node = _nodes.FirstOrDefault(n => n.Id == r.Id);
                if (node == null)
                {
                    return (null, 404, $"Unknown scene node {r.Id}");
                }

                if (!SameToken(node.ConcurrencyToken, r.ConcurrencyToken))
                {
                    return (null, 409, $"Scene node {r.Id} was changed by someone else: stale concurrency token");
                }

                _nodes.Remove(node);
                return (Copy(node), 0, null);
            });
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

        public Task Consume(ConsumeContext<IAddSceneImageRequest> context)
        {
            var r = context.Message;
            return ChangeAsync<SceneImageInfo, ISceneImageModifiedResponse, ISceneImageAddedFact>(context, r.Context, () =>
            {
                if (_scenes.All(s => s.Id != r.SceneId))
                {
                    return (null, 404, $"Unknown scene {r.SceneId}");
                }

                if (_images.Any(i => i.SceneId == r.SceneId))
                {
                    return (null, 409, $"Scene {r.SceneId} has an image already: update it");
                }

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
                return (Copy(image), 0, null);
            });
        }

        public Task Consume(ConsumeContext<IUpdateSceneImageRequest> context)
        {
            var r = context.Message;
            return ChangeAsync<SceneImageInfo, ISceneImageModifiedResponse, ISceneImageUpdatedFact>(context, r.Context, () =>
            {
                var image = _images.FirstOrDefault(i => i.SceneId == r.SceneId);
                if (image == null)
                {
                    return (null, 404, $"Scene {r.SceneId} has no image");
                }

                if (!SameToken(image.ConcurrencyToken, r.ConcurrencyToken))
                {
                    return (null, 409, $"The image of scene {r.SceneId} was changed by someone else: stale concurrency token");
                }

                image.ContentType = r.ContentType;
                image.Image = r.Image;
                image.FileName = r.FileName;
                image.ConcurrencyToken = NewToken();
                return (Copy(image), 0, null);
            });
        }

        // ---- helpers ----

        /// <summary>
        /// Runs <paramref name="change"/> under the lock; it returns the changed entity (a copy), or null with an
        /// error code and message. Answers the error, or answers the entity and publishes it as the fact with
        /// <paramref name="changeContext"/>.
        /// </summary>
        private async Task ChangeAsync<TEntity, TResponse, TFact>(ConsumeContext context, IDictionary<string, string> changeContext,
            Func<(TEntity Entity, int ErrorCode, string Error)> change)
            where TEntity : class
            where TResponse : class
            where TFact : class
        {
            (TEntity Entity, int ErrorCode, string Error) outcome;
            lock (_lock)
            {
                outcome = change();
            }

            if (outcome.Entity == null)
            {
                await RespondErrorAsync(context, outcome.ErrorCode, outcome.Error);
                return;
            }

            await context.RespondAsync<TResponse>(new { Entity = outcome.Entity });
            await context.Publish<TFact>(new { Entity = outcome.Entity, Context = changeContext });
        }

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
