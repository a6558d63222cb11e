-- The databases and the MariaDB users of the four connection strings in Web.config.
CREATE DATABASE IF NOT EXISTS LanraZo CHARACTER SET utf8mb4;

CREATE USER IF NOT EXISTS 'lanrazo_viewer'@'%' IDENTIFIED BY 'LanraZoViewer1';
CREATE USER IF NOT EXISTS 'lanrazo_editor'@'%' IDENTIFIED BY 'LanraZoEditor1';
CREATE USER IF NOT EXISTS 'lanrazo_admin'@'%' IDENTIFIED BY 'LanraZoAdmin1';
CREATE USER IF NOT EXISTS 'lanrazo_owner'@'%' IDENTIFIED BY 'LanraZoOwner1';

-- viewer: reads the LanraZo tables; editor: also runs the procedures; admin: everything
-- in LanraZo; database owner: every database.
GRANT SELECT ON LanraZo.* TO 'lanrazo_viewer'@'%';
GRANT SELECT, EXECUTE ON LanraZo.* TO 'lanrazo_editor'@'%';
GRANT ALL PRIVILEGES ON LanraZo.* TO 'lanrazo_admin'@'%';
GRANT ALL PRIVILEGES ON *.* TO 'lanrazo_owner'@'%';
