namespace MaaFramework.Binding.Notification;

[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::MaaFramework.Binding.Notification.ResourceLoadingDetail))]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::MaaFramework.Binding.Notification.ControllerActionDetail))]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::MaaFramework.Binding.Notification.TaskerTaskDetail))]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::MaaFramework.Binding.Notification.PipelineNodeDetail))]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::MaaFramework.Binding.Notification.RecognitionNodeDetail))]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::MaaFramework.Binding.Notification.ActionNodeDetail))]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::MaaFramework.Binding.Notification.NodeAttr))]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::MaaFramework.Binding.Notification.NodeNextListDetail))]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::MaaFramework.Binding.Notification.NodeRecognitionDetail))]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::MaaFramework.Binding.Notification.NodeActionDetail))]
public partial class NotificationDetailContext : global::System.Text.Json.Serialization.JsonSerializerContext
{
}
